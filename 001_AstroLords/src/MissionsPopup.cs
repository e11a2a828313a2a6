/*
 * Popup that lists the shown player's missions, filtered by mission type and status, in a paged
 * endless-scroll list, with a details page reached through a content slider. OnEnable subscribes
 * to the player's mission changes, restores both filters from saved settings and builds the two
 * dropdowns with per-filter counts. It then refreshes the counters, the filtered list and the
 * view, in that order. _filteredMissions is the shared list that UpdateFilters rebuilds and that
 * UpdateView and the per-frame UpdateHeaders hand to the scroll helpers, together with
 * _currOffset. OnDisable unsubscribes and clears the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class MissionsPopup: MonoBehaviour
{
    /// <summary>
    /// Saved settings are cast straight to this enum, so the order of its members fixes what each
    /// stored integer means.
    /// </summary>
    enum MissionTypeFilter
    {
        All,
        Allies,
        Explorations,
        IncomingAttaks,
        MyAttacks,
        Espionage,
        PirateRaid,
        Helps,
        Movements
    }

    /// <summary>
    /// Also cast from a stored integer, so member order matters here too.
    /// </summary>
    enum MissionStatusFilter
    {
        All,
        Current,
        Finished
    }

	[SerializeField]
	private UIDraggablePanel _headersPanel;
	[SerializeField]
	private UIGrid _headersGrid;
	[SerializeField]
	private MissionView2 _headerPrefab;
	
	[SerializeField]
	private UISprite _startScrollHlp;
	[SerializeField]
	private UISprite _endScrollHlp; 

	/// <summary>
	/// Number of mission headers per page, passed to both endless-scroll helpers.
	/// </summary>
	[SerializeField]
	private int _pageSize = 6;
	
	private List<MissionView2> _headers = new List<MissionView2>();


	
	[SerializeField]
	private GameObject _backToHeadersButton;
	
	[SerializeField]
    private PopupListWithIcons _missionTypeSelection;
    [SerializeField]
    private PopupListWithIcons _missionStatusSelection;

    /// <summary>
    /// Passed by reference to the scroll helpers, which may move it; reset to 0 on every enable.
    /// </summary>
    private int _currOffset = 0;
    private MissionStatusFilter _shownStatus;
    private MissionTypeFilter _shownType;

    /// <summary>
    /// Hold the filters in the same order as the dropdown items, so a dropdown's SelectedInd
    /// indexes straight into them.
    /// </summary>
    private List<MissionTypeFilter> _missionTypes;
    private List<MissionStatusFilter> _missionStatuses;
    /// <summary>
    /// Dropdown labels prefixed with counts, such as "3 " plus the localized name. Also reused in
    /// the delete confirmation text.
    /// </summary>
    private List<string> _missionTypeTexts;

	private PlayerModel _observerPlayer;
    
    /// <summary>
    /// Set while the popup is enabled and null after it is disabled.
    /// </summary>
    public static MissionsPopup Instance { get; private set; }
    
    [SerializeField]
    private UILabel _currentMissionsCountAndCap;
    [SerializeField]
    private UILabel _finishedMissionsCountAndCap;

    [SerializeField]
    private ContentSlider _slider;
    //Details
    [SerializeField]
    private MissionView2 _details;
    /// <summary>
    /// While true, every UpdateView also re-renders the details page for _detailsMission.
    /// </summary>
    private bool _detailsShown;
    private string _detailsMission;

	public static void Show()
	{
        Show(null); 
	}
    
	/// <summary>
	/// Opens the popup, snaps the slider to the header page and, when a mission is given, switches
	/// to its details.
	/// </summary>
	public static void Show(MissionInfo mission)
	{
		MissionsPopup popup = PopUpController.Instance.showPopUp("Missions/MissionsPopup").GetComponent<MissionsPopup>();
        popup._slider.ShowContentInstantly(0);
        if (mission != null)
		{
			popup.OnDetailsPressed(mission.id);
		}
	}	

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
    
    /// <summary>
    /// Finished missions match only Finished and the rest only Current; All matches every mission.
    /// </summary>
    private bool MissionShouldBeShown(MissionInfo mission, MissionStatusFilter shownStatus)
    {
        switch (shownStatus)
        {
            case MissionStatusFilter.Current:
                return !mission.IsFinished;
            case MissionStatusFilter.Finished:
                return mission.IsFinished;

            case MissionStatusFilter.All:
            default:
                return true;
        }
    }
    
    /// <summary>
    /// Type filters overlap: a union exploration matches both Allies and Explorations. Helps and
    /// MyAttacks test the mission's runtime class, and MyAttacks also requires OWN accessory.
    /// </summary>
    private bool MissionShouldBeShown(MissionInfo mission, MissionTypeFilter shownType)
    {
        switch (shownType)
        {
            case MissionTypeFilter.Allies:
                return mission.accessory == MissionAccessory.UNION;

            case MissionTypeFilter.Espionage:
                return mission.type == MissionType.ESPIONAGE;

            case MissionTypeFilter.Explorations:
                return mission.type == MissionType.EXPLORATION;

            case MissionTypeFilter.Helps:
                return mission is SupportMissionInfo;
            
            case MissionTypeFilter.IncomingAttaks:
                return mission.accessory == MissionAccessory.INCOMING_ATTACK;

            case MissionTypeFilter.Movements:
                return mission.type == MissionType.LORDS_RELOCATION || mission.type == MissionType.CYBORGS_TRANSPORTATION;

            case MissionTypeFilter.MyAttacks:
                return mission.accessory == MissionAccessory.OWN && mission is AttackMissionInfo;

            case MissionTypeFilter.PirateRaid:
                return mission.type == MissionType.PIRATE_RAID;

            case MissionTypeFilter.All:
            default:
                return true;
        }
    }

    private bool MissionShouldBeShown(MissionInfo mission)
    {
        return MissionShouldBeShown(mission, _shownType) && MissionShouldBeShown(mission, _shownStatus);
    }
    
    /// <summary>
    /// Counts the shown player's missions that pass both given filters. With status Current, for
    /// example, the Allies count covers only unfinished union missions.
    /// </summary>
    private int GetMissionsCount(MissionTypeFilter typeFilter, MissionStatusFilter statusFilter)
    {
		int count = 0;
		foreach (MissionInfo mission in BaseView2.ShownPlayer.Missions.getMissions)
		{
			if (MissionShouldBeShown(mission, statusFilter) && MissionShouldBeShown(mission, typeFilter))
			{
                count++;
			}
		}
        return count;
    }

	private void OnEnable()
	{
		Instance = this;
		if (_headerPrefab != null)
			_headerPrefab.gameObject.SetActive(false);
		// Kept so OnDisable unsubscribes from the same model even if ShownPlayer changes
		// meanwhile.
		_observerPlayer = BaseView2.ShownPlayer;
        _observerPlayer.Missions.OnMissionsChange += OnMissionChanged;
		
		_currOffset = 0;
        _shownType = (MissionTypeFilter)SettingsController.GetSettingInt(SettingsController.SettingsEnum.MissionsTypeFilter);
		_shownStatus = (MissionStatusFilter)SettingsController.GetSettingInt(SettingsController.SettingsEnum.MissionsStatusFilter);
		
        // Icons, texts and _missionTypes are appended in lockstep, so item i of the dropdown is
        // _missionTypes[i].
        List<string> iconAtlasSprites = new List<string>();

		_missionTypeTexts = new List<string>();
		_missionTypes = new List<MissionTypeFilter>();

		_missionTypes.Add(MissionTypeFilter.All);
        iconAtlasSprites.Add(string.Empty);
        // Each type label counts missions under the status filter as it stands now. These labels
        // are built only here, not on filter or mission changes.
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.All, _shownStatus) + " " + AstroLordsLocalization.getValue("ALL"));
		
		_missionTypes.Add(MissionTypeFilter.Allies);
        iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.EXPLORATION));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.Allies, _shownStatus) + " " + AstroLordsLocalization.getValue("MISSIONS_ALLIES"));

		_missionTypes.Add(MissionTypeFilter.Explorations);
        iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.EXPLORATION));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.Explorations, _shownStatus) + " " + AstroLordsLocalization.getValue("EXPLORATION"));
		
		_missionTypes.Add(MissionTypeFilter.IncomingAttaks);
        iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.ROBBERY));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.IncomingAttaks, _shownStatus) + " " + AstroLordsLocalization.getValue("INCOMING_ATTACKS"));
		
		_missionTypes.Add(MissionTypeFilter.MyAttacks);
		iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.ROBBERY));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.MyAttacks, _shownStatus) + " " + AstroLordsLocalization.getValue("MY_ATTACKS"));
		
		_missionTypes.Add(MissionTypeFilter.Espionage);
        iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.ESPIONAGE));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.Espionage, _shownStatus) + " " + AstroLordsLocalization.getValue("ESPIONAGE"));
		
		_missionTypes.Add(MissionTypeFilter.PirateRaid);
        iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.PIRATE_RAID));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.PirateRaid, _shownStatus) + " " + AstroLordsLocalization.getValue("PIRATE_RAID"));
		
		_missionTypes.Add(MissionTypeFilter.Helps);
        iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.ATTACK_ASSISTANCE));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.Helps, _shownStatus) + " " + AstroLordsLocalization.getValue("MISSIONS_HELPS"));
		
		_missionTypes.Add(MissionTypeFilter.Movements);
        iconAtlasSprites.Add(AtlasManager.GetMissionTypePicName(MissionType.CYBORGS_TRANSPORTATION));
        _missionTypeTexts.Add(GetMissionsCount(MissionTypeFilter.Movements, _shownStatus) + " " + AstroLordsLocalization.getValue("MISSIONS_MOVEMENTS"));

        _missionTypeSelection.SetItems(iconAtlasSprites, _missionTypeTexts, _missionTypes.IndexOf(_shownType));


		// Status items follow the same pattern with empty icons, and their counts use the current
		// type filter.
		iconAtlasSprites = new List<string>();
        List<string> missionsStatusTexts = new List<string>();
		
		_missionStatuses = new List<MissionStatusFilter>();
		
		_missionStatuses.Add(MissionStatusFilter.All);
        iconAtlasSprites.Add(string.Empty);
        missionsStatusTexts.Add(GetMissionsCount(_shownType, MissionStatusFilter.All) + " " + AstroLordsLocalization.getValue("ALL"));

		_missionStatuses.Add(MissionStatusFilter.Current);
        iconAtlasSprites.Add(string.Empty);
        missionsStatusTexts.Add(GetMissionsCount(_shownType, MissionStatusFilter.Current) + " " + AstroLordsLocalization.getValue("CURRENT"));
		
		_missionStatuses.Add(MissionStatusFilter.Finished);
        iconAtlasSprites.Add(string.Empty);
        missionsStatusTexts.Add(GetMissionsCount(_shownType, MissionStatusFilter.Finished) + " " + AstroLordsLocalization.getValue("FINISHED"));

        _missionStatusSelection.SetItems(iconAtlasSprites, missionsStatusTexts, _missionStatuses.IndexOf(_shownStatus));

        // UpdateFilters must run before UpdateView, which renders from _filteredMissions.
        UpdateCounts();

		UpdateFilters();
        
		UpdateView();
	}

	private void OnDisable()
	{
		_observerPlayer.Missions.OnMissionsChange -= OnMissionChanged;
		_observerPlayer = null;
        // Drops the references to the player's missions.
        _filteredMissions.Clear();
		Instance = null;
	}
	
	private void UpdateView()
    {
        if (_detailsShown)
        {
            UpdateDetailsView();
        }

		// Rebuilds the header views for the current offset, passing -1 as each header's second
		// argument and updating the start and end scroll hint sprites.
		AppUtils.UpdateEndlessScrollItems(_filteredMissions, _headers, (model, view) => view.Show(model, -1), _headerPrefab, _headersPanel, _headersGrid, ref _currOffset, _pageSize, true, _startScrollHlp, _endScrollHlp);
	}
    
    /// <summary>
    /// Each frame re-runs the endless-scroll update on the same list and offset, without the hint
    /// sprites.
    /// </summary>
    void Update()
    {
        UpdateHeaders();
    }
    
    private void UpdateHeaders()
	{
        AppUtils.UpdateEndlessScroll(_filteredMissions, _headers, (model, view) => view.Show(model, -1), _headerPrefab, _headersPanel, _headersGrid, ref _currOffset, _pageSize, true, false);
	}

    /// <summary>
    /// Called when either dropdown changes; maps the selections back through the parallel lists.
    /// The new filters are not saved to settings here, and _currOffset is kept.
    /// </summary>
    public void OnFilterChanged()
    {
        _shownStatus = _missionStatuses[_missionStatusSelection.SelectedInd];
        _shownType = _missionTypes[_missionTypeSelection.SelectedInd];

        UpdateFilters();
        
        UpdateView();
    }
    
    /// <summary>
    /// Skipped unless both labels are assigned. Every mission that is not Current counts as
    /// finished. With 4 unfinished missions and a limit of 10, the first label reads "4/10". The
    /// second label uses the storage limit from MissionConfig.
    /// </summary>
    public void UpdateCounts()
    {
        if (_currentMissionsCountAndCap != null && _finishedMissionsCountAndCap != null)
        {
            int currentMissionsCnt = 0;
            int missionsLimit = MissionController.CalcMissionsLimit(BaseView2.ShownPlayer.Id);
            int finishedMissionsCnt = 0;
            int finishedLimit = MissionConfig.Instance.missionStorageLimit;

            foreach (MissionInfo mission in BaseView2.ShownPlayer.Missions.getMissions)
            {
                if (MissionShouldBeShown(mission, MissionStatusFilter.Current))
                {
                    currentMissionsCnt++;
                }
                else
                {
                    finishedMissionsCnt++;
                }
            }
            _currentMissionsCountAndCap.text = string.Format("{0}/{1}", currentMissionsCnt, missionsLimit);
            _finishedMissionsCountAndCap.text = string.Format("{0}/{1}", finishedMissionsCnt, finishedLimit);
        }
    }

	private List<MissionInfo> _filteredMissions = new List<MissionInfo>(); 
	/// <summary>
	/// Reads missions from _observerPlayer and keeps those passing both filters. It sorts them by
	/// previousUpdateDate descending (mission2 is compared with mission1), so the most recently
	/// updated mission comes first.
	/// </summary>
	private void UpdateFilters()
	{
		_filteredMissions.Clear();
        foreach (MissionInfo mission in _observerPlayer.Missions.getMissions)
        {
            if (MissionShouldBeShown(mission))
            {
				_filteredMissions.Add(mission);
            }
        }
		_filteredMissions.Sort((mission1, mission2) => mission2.previousUpdateDate.CompareTo(mission1.previousUpdateDate));
	}
    
    /// <summary>
    /// Ignores which mission changed and rebuilds the list, the counters and the view.
    /// </summary>
    private void OnMissionChanged(MissionInfo changedMission)
    {
        UpdateFilters();
        
        UpdateCounts();

		UpdateView();
	}

	/// <summary>
	/// Slides to the details page (index 1) and remembers the id so later updates can redraw it,
	/// then shows the back button.
	/// </summary>
	public void OnDetailsPressed(string missionId)
	{
		_slider.ShowContent(1, true);
		_detailsShown = true;
		_detailsMission = missionId;
		UpdateDetailsView();
		_backToHeadersButton.SetActive(true);
	}
	
	public void OnHeadersPressed()
	{
		// The details view is left as it is until OnSliderCompleted runs.
		_slider.ShowContent(0, false);
		_detailsShown = false;
		_backToHeadersButton.SetActive(false);
	}

	public void OnSliderCompleted()
	{
		// Clears and hides the details view only once the slide back to the headers has finished.
		if (!_detailsShown)
		{
			_details.Show(null, -1);
			_details.Hide();
		}
	}
	
	private void UpdateDetailsView()
	{
		// Looks the mission up by id on each call, so it reflects the latest model.
		_details.Show(BaseView2.ShownPlayer.Missions.getMissionById(_detailsMission), -1);
	}
	
	[SerializeField] 
	private WaitingArrowWithBlackout _removeWaiting;
	
    /// <summary>
    /// Deletes finished missions of the current type filter, ignoring the status filter. Runs only
    /// when the shown player is the current player.
    /// </summary>
    public void OnDeleteAllCurrTypePressed()
	{
		if (BaseView2.ShownPlayer.Id != PlayerModel.CurrPlayer.Id) return;
		// The label includes the count prefix, such as "5 " plus the type name, and becomes part
		// of the confirmation message.
		string missionTypeStr = _missionTypeTexts[_missionTypes.IndexOf(_shownType)];
		
		// Count and ids are captured before the prompt, so missions that change while it is open
		// are not reflected.
		int count = 0;
		List<string> ids = new List<string>();
		foreach (MissionInfo mission in BaseView2.ShownPlayer.Missions.getMissions)
		{
			if (MissionShouldBeShown(mission, MissionStatusFilter.Finished) && MissionShouldBeShown(mission, _shownType))
			{
				count++;
				ids.Add(mission.id);
			}
		}
		
		ConfirmationPopup.Show(delegate(bool confirmed)
		{
			// Confirming with zero matches does nothing.
			if (!confirmed || count == 0) return;
			
			_removeWaiting.ShowWaiting();

			PlayerModel.CurrPlayer.Missions.removeMission(ids, delegate (bool success)
			{
				// The waiting arrow is hidden whether or not removal succeeded.
				_removeWaiting.Hide();
			});
		}, string.Format(AstroLordsLocalization.getValue("MISSIONS_DELETE_FINISHED_CONFIRMATION"), count, missionTypeStr));
	}
}
