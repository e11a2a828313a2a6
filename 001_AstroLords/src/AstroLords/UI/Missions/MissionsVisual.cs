/*
 * Binds mission data objects to NGUI labels, buttons and icons in mission lists, plus the list's
 * sort headers, its alert badge and a table of mission goals. Each observer subclass adds OnUpdate
 * to SingleTimer's once-a-second event in Init and removes it in Dealloc. DataHasChanged receives
 * the bound mission and toggles widgets by status. OnUpdate rewrites the countdown from the
 * arrival date minus AppGlobalVariables.ShownTime. Sort headers report to a container that keeps a
 * single current sort and draws its direction arrow, and MissionsAlertBehaviour counts current
 * missions and live incoming attacks for the shown player.
 */
using System;
using UnityEngine;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain.Diplomacy;
using Assets.Scripts.Utilities;

/// <summary>
/// Shows an exploration mission: countdown, arrival date, a status icon, and the per-resource
/// counts once a result exists.
/// </summary>
public class MissionExploreInProgress : BaseRecursiveDataTypeObserverBehaviour<ExplorationMissionInfo>
{
	[SerializeField]
	private UILabel _timeLeft;

	[SerializeField]
	private UILabel _arivalDateTime;

	[SerializeField]
	private GameObject _returnButton;

	[SerializeField]
	private GameObject[] _resultButtons;

	[SerializeField]
	private UISprite _missionStatusIcon;

	[SerializeField]
	private UILabel _mineralsCount;

	[SerializeField]
	private UILabel _microchipsCount;

	[SerializeField]
	private UILabel _creditsCount;

	[SerializeField]
	private UILabel _tritiumCount;

	[SerializeField]
	private UILabel _surprizeCount;

	[SerializeField]
	private GameObject _checkbox;

	[SerializeField]
	private UIGrid _grid;

	public override void Init()
	{
		// Init and Dealloc must come in pairs. A second Init without Dealloc adds the handler
		// again, so OnUpdate would run twice per tick.
		SingleTimer.Instance.OnceASecond += OnUpdate;
		base.Init();
	}

	public override void Dealloc()
	{
		this._timeLeft = null;
		// After this removal the timer stops calling OnUpdate, which reads _timeLeft and GetData.
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.Dealloc();
	}

	protected override void DataHasChanged(string key, ExplorationMissionInfo data)
	{
		base.DataHasChanged(key, data);
		// The checkbox and every result button are visible only for FINISHED, so they hide again
		// if a later update carries another status.
		GameObjectUtils.setActive(this._checkbox, data.status == ExplorationMissionStatus.FINISHED);
		if (data.status == ExplorationMissionStatus.FINISHED)
			this._timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
		GameObject[] resultButtons = this._resultButtons;
		for (int index = 0; index < resultButtons.Length; ++index)
			resultButtons[index].SetActive(data.status == ExplorationMissionStatus.FINISHED);
		if ((UnityEngine.Object)this._missionStatusIcon != (UnityEngine.Object)null)
		{
			// The rotation is reset before the 180 degree Y flip for RETURNING, so repeated
			// updates do not stack flips. For statuses other than RETURNING and FINISHED the
			// sprite name is left as it was.
			this._missionStatusIcon.transform.rotation = Quaternion.identity;
			if (data.status == ExplorationMissionStatus.RETURNING)
			{
				this._missionStatusIcon.transform.Rotate(0.0f, 180f, 0.0f);
				this._missionStatusIcon.spriteName = "arrows-active";
			}
			if (data.status == ExplorationMissionStatus.FINISHED)
			{
				if (data.result != null)
				{
					this._missionStatusIcon.gameObject.SetActive(true);
					// The sprite name comes from a localization key built from the result type,
					// for example type X gives key "OORTOBJECTS_X_PICTURE".
					this._missionStatusIcon.spriteName = AstroLordsLocalization.getValue("OORTOBJECTS_" + (object)data.result.type + "_PICTURE");
					// The icon is hidden when the lookup returns exactly this string, as well as
					// when there is no result at all.
					if (this._missionStatusIcon.spriteName == "OORTOBJECTS_NOTHING_PICTURE")
						this._missionStatusIcon.gameObject.SetActive(false);
				}
				else
					this._missionStatusIcon.gameObject.SetActive(false);
			}
			// The sprite is first resized to its native pixel size, then passed to the clamp
			// helper with a 35 by 35 bound. The order means the bound is applied to the sprite's
			// own size.
			this._missionStatusIcon.MakePixelPerfect();
			NGUIUtils.ClampSpriteScaleRelatively(this._missionStatusIcon, 35f, 35f, false);
		}
		if ((UnityEngine.Object)this._returnButton != (UnityEngine.Object)null)
			this._returnButton.SetActive(this.GetData.status == ExplorationMissionStatus.MOVING_TO_DESTINATION);
		if ((UnityEngine.Object)this._arivalDateTime != (UnityEngine.Object)null)
			this._arivalDateTime.text = string.Format("{0:dd MMM yyyy  HH:mm:ss}", (object)AppUtils.dateByTimestamp(data.arrivalDate));
		// Each resource row shows its count, and the row's parent is hidden when the count is
		// zero. For example 0 microchips hides that row, while 12 tritium shows "12". With no
		// result the rows are left as they were.
		if ((UnityEngine.Object)this._mineralsCount != (UnityEngine.Object)null && data.result != null)
		{
			this._mineralsCount.text = data.result.GetMineralCount.ToString();
			this._mineralsCount.transform.parent.gameObject.SetActive(data.result.GetMineralCount != 0);
		}
		if ((UnityEngine.Object)this._microchipsCount != (UnityEngine.Object)null && data.result != null)
		{
			this._microchipsCount.text = data.result.GetMicrochipCount.ToString();
			this._microchipsCount.transform.parent.gameObject.SetActive(data.result.GetMicrochipCount != 0);
		}
		if ((UnityEngine.Object)this._creditsCount != (UnityEngine.Object)null && data.result != null)
		{
			this._creditsCount.text = data.result.GetCreditsCount.ToString();
			this._creditsCount.transform.parent.gameObject.SetActive(data.result.GetCreditsCount != 0);
		}
		if ((UnityEngine.Object)this._tritiumCount != (UnityEngine.Object)null && data.result != null)
		{
			this._tritiumCount.text = data.result.GetTritiumCount.ToString();
			this._tritiumCount.transform.parent.gameObject.SetActive(data.result.GetTritiumCount != 0);
		}
		if ((UnityEngine.Object)this._surprizeCount != (UnityEngine.Object)null && data.result != null)
		{
			this._surprizeCount.text = data.result.GetSurprisesCount.ToString();
			this._surprizeCount.transform.parent.gameObject.SetActive(data.result.GetSurprisesCount != 0);
		}
		if (!((UnityEngine.Object)this._grid != (UnityEngine.Object)null))
			return;
		// Asks the grid to lay out again so rows hidden above collapse.
		this._grid.repositionNow = true;
	}

	/// <summary>
	/// Formats only the time-of-day part, hours 00 to 23.
	/// </summary>
	private string ConvertValue(object objValue)
	{
		return string.Format("{0:HH:mm:ss}", objValue);
	}

	private void OnUpdate()
	{
		// The countdown is written only when the mission is in progress or canceled, and only
		// while serverTick is before nextUpdateDate. For example a canceled mission with tick 100
		// and nextUpdateDate 200 is still updated.
		if (!this.GetData.isInProgress && !this.GetData.canceled || AppUtils.serverTick >= this.GetData.nextUpdateDate)
			return;
		// The remaining span is added to a default DateTime so it can be printed as a clock. 1h 2m
		// 3s left prints "01:02:03"; days are not shown, so 25h 5m prints "01:05:00".
		this._timeLeft.text = this.ConvertValue((object)(new DateTime() + DateUtils.Substract(AppUtils.dateByTimestamp(this.GetData.arrivalDate), AppGlobalVariables.ShownTime)));
	}
}
/// <summary>
/// Shows a lord transportation mission: countdown, arrival date, and a reject button gated by the
/// mission's CanReject.
/// </summary>
public class MissionLordTransportationInProgress : BaseRecursiveDataTypeObserverBehaviour<LordTransportationMissionInfo>
{
	[SerializeField]
	private UILabel _timeLeft;

	[SerializeField]
	private UILabel _arivalDateTime;

	[SerializeField]
	private GameObject _rejectButton;

	public override void Init()
	{
		SingleTimer.Instance.OnceASecond += OnUpdate;
		base.Init();
	}

	public override void Dealloc()
	{
		this._timeLeft = null;
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.Dealloc();
	}

	protected override void DataHasChanged(string key, LordTransportationMissionInfo data)
	{
		base.DataHasChanged(key, data);
		// The reject button is optional; when it is assigned it follows CanReject on every update.
		if ((UnityEngine.Object)null != (UnityEngine.Object)this._rejectButton)
			this._rejectButton.SetActive(data.CanReject);
		if (!((UnityEngine.Object)this._arivalDateTime != (UnityEngine.Object)null))
			return;
		this._arivalDateTime.text = string.Format("{0:dd MMM yyyy  HH:mm:ss}", (object)AppUtils.dateByTimestamp(data.arrivalDate));
	}

	private string ConvertValue(object objValue)
	{
		return string.Format("{0:HH:mm:ss}", objValue);
	}

	private void OnUpdate()
	{
		// Unlike the exploration row, canceled missions do not keep counting here; only
		// in-progress missions before nextUpdateDate are updated.
		if (!this.GetData.isInProgress || AppUtils.serverTick >= this.GetData.nextUpdateDate)
			return;
		this._timeLeft.text = this.ConvertValue((object)(new DateTime() + DateUtils.Substract(AppUtils.dateByTimestamp(this.GetData.arrivalDate), AppGlobalVariables.ShownTime)));
	}
}
/// <summary>
/// Shows one of the player's attack-type missions, with battle or arrival times, result and
/// finished buttons, alien-target handling, an attack button and a cancel-causes tip.
/// </summary>
public class MissionMyAttackProgress : BaseRecursiveDataTypeObserverBehaviour<RobberyMissionInfo>
{
	[SerializeField]
	private UILabel _timeLeft;

	[SerializeField]
	private GameObject _battleExistsParent;

	[SerializeField]
	private UILabel _battleDateTime;

	[SerializeField]
	private GameObject _battleNotExistsParent;

	[SerializeField]
	private UILabel _arrivalDateTime;

	[SerializeField]
	private GameObject _returnButton;

	[SerializeField]
	private GameObject[] _resultButtons;

	[SerializeField]
	private GameObject[] _finishedButtons;

	[SerializeField]
	private Collider _destinationPlayerButton;

	[SerializeField]
	private GameObject _robbedObject;

	[SerializeField]
	private GameObject[] _robbedForAIObject;

	[SerializeField]
	private GameObject _attackButton;

	[SerializeField]
	private GameObject _checkbox;
    
	[SerializeField]
	private GameObject _results;

    [SerializeField] 
    private GameObject _defeatIco;

    [SerializeField] 
    private UILabel _chancelCausesTip;

    /// <summary>
    /// Reset on every OnEnable, so the captain check below runs once after each activation rather
    /// than on every data change.
    /// </summary>
    private bool _firstUpdate = true;

	public override void Init()
	{
		SingleTimer.Instance.OnceASecond += OnUpdate;
		base.Init();
	}

	public override void Dealloc()
	{
		this._timeLeft = null;
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.Dealloc();
	}

    public override void OnEnable()
    {
        base.OnEnable();
        _firstUpdate = true;
    }

	protected override void DataHasChanged(string key, RobberyMissionInfo data)
	{
		base.DataHasChanged(key, data);
		this.SetValueToListener((object)data, this.gameObject);
		// Runs the countdown immediately, so the label is correct without waiting up to a second
		// for the timer.
		this.OnUpdate();
		// Return is offered only for missions the player owns that are still moving to the
		// destination.
		GameObjectUtils.setActive(this._returnButton, this.GetData.status == RobberyMissionStatus.MOVING_TO_DESTINATION && this.GetData.accessory == MissionAccessory.OWN);
		GameObject[] resultButtons = this._resultButtons;
		for (int index = 0; index < resultButtons.Length; ++index)
		{
			GameObject gameObject = resultButtons[index];
			// Result buttons need both a finished or returning status and a non-null result.
			GameObjectUtils.setActive(gameObject, (data.status == RobberyMissionStatus.FINISHED || data.status == RobberyMissionStatus.RETURNING) && data.result != null);
		}
		GameObject[] finishedButtons = this._finishedButtons;
		for (int index = 0; index < finishedButtons.Length; ++index)
		{
			GameObjectUtils.setActive(finishedButtons[index], data.status == RobberyMissionStatus.FINISHED);
		}
		// For alien targets the collider is turned off, so the destination player button takes no
		// clicks, and the AI-specific robbed objects are shown.
		if (data.destination != null && data.destination.playerType == PlayerType.ALIEN)
		{
			if ((UnityEngine.Object)this._destinationPlayerButton != (UnityEngine.Object)null)
				this._destinationPlayerButton.enabled = false;
			GameObject[] robbedForAiObject = this._robbedForAIObject;
			for (int index = 0; index < robbedForAiObject.Length; ++index)
			{
				GameObjectUtils.setActive(robbedForAiObject[index], true);
			}
		}
		if ((UnityEngine.Object)this._robbedObject != (UnityEngine.Object)null)
			GameObjectUtils.setActive(this._robbedObject, data.type != MissionType.CAPTURE);
		if ((UnityEngine.Object)this._attackButton != (UnityEngine.Object)null && data.destination != null)
			this._attackButton.SetActive(DiplomacyService.instance.isEnableAttackOnUserName(data.destination.username));

        // The tip is shown for finished missions that were not canceled; its text depends on
        // whether the target is alien.
        if (data != null && data.status == RobberyMissionStatus.FINISHED && !data.canceled)
        {
            GameObjectUtils.setActive(_chancelCausesTip, true);

            if(data.destination != null && _chancelCausesTip != null)
            {
                _chancelCausesTip.text = IncomingAttackInProgressObserver.GetCancelCausesTip(data.destination.playerType == PlayerType.ALIEN);            
            }
        }

		MissionMyAttackProgress.UpdateEndsAtBlock(this._battleExistsParent, this._battleNotExistsParent, this._battleDateTime, this._arrivalDateTime, data);
		GameObjectUtils.setActive(_checkbox, data.status == RobberyMissionStatus.FINISHED);
        // Assistance missions hide the results block and the defeat icon.
        GameObjectUtils.setActive(_results, data.type != MissionType.ATTACK_ASSISTANCE);
        GameObjectUtils.setActive(_defeatIco, data.type != MissionType.ATTACK_ASSISTANCE);

        // The first data change after enabling asks the missions model to refresh this mission if
        // it has unknown captains, then clears the flag.
        if (_firstUpdate)
        {
            MissionsModel.UpdateMissionIfUnknownCaptainsExist(data);
            _firstUpdate = false;
        }
	}

	/// <summary>
	/// Shows either the battle start time or the next update time, in two mutually exclusive
	/// blocks. It does nothing if either parent is unassigned. The labels are not checked, so the
	/// label for the chosen branch must be assigned.
	/// </summary>
	public static void UpdateEndsAtBlock(GameObject battleExistsParent, GameObject battleNotExistsParent, UILabel battleDateTime, UILabel arrivalDateTime, RobberyMissionInfo mission)
	{
		if ((UnityEngine.Object)battleExistsParent == (UnityEngine.Object)null || (UnityEngine.Object)battleNotExistsParent == (UnityEngine.Object)null)
			return;
		// A BattleStartTime of -1 counts as no battle. With no result, or with -1, the arrival
		// block shows nextUpdateDate instead.
		bool flag = mission.result != null && (long)-1 != mission.result.BattleStartTime;
		GameObjectUtils.setActive(battleExistsParent, flag);
		GameObjectUtils.setActive(battleNotExistsParent, !flag);
		if (flag)
		{
			battleDateTime.text = mission.result.BattleStartTime.ToDateTimeString();
		}
		else
		{
			arrivalDateTime.text = mission.nextUpdateDate.ToDateTimeString();
		}
	}

	private void OnUpdate()
	{
		if (this.GetData == null)
			return;
		// Waiting, result-pending and finished states show fixed localized text instead of a
		// countdown.
		if (this.GetData.status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE || this.GetData.status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE)
		{
			this._timeLeft.text = AstroLordsLocalization.getValue("WAITING_BATTLE");
		}
		else if (this.GetData.status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS)
		{
			this._timeLeft.text = AstroLordsLocalization.getValue("WAITING_BATTLE_RESULT");
		}
		else if (this.GetData.status == RobberyMissionStatus.FINISHED)
		{
			this._timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
		}
		else
		{
		    // A nextUpdateDate of long.MaxValue leaves the label unchanged.
		    if (this.GetData.nextUpdateDate == long.MaxValue)
		        return;
			
            // Counts down only while moving or returning and before nextUpdateDate, formatted by
            // DateUtils.getTimeDate rather than the HH:mm:ss format used by the other rows.
            if ((UnityEngine.Object)this._timeLeft != (UnityEngine.Object)null && (this.GetData.status == RobberyMissionStatus.MOVING_TO_DESTINATION || this.GetData.status == RobberyMissionStatus.RETURNING) && AppUtils.serverTick < this.GetData.nextUpdateDate)
				this._timeLeft.text = DateUtils.getTimeDate(new DateTime() + DateUtils.Substract(AppUtils.dateByTimestamp(this.GetData.arrivalDate), AppGlobalVariables.ShownTime));
		}
	}

	/// <summary>
	/// The sender is ignored; the click opens the robbed shells window of the bound mission.
	/// </summary>
	public void OnRobbedWeaponsClick(GameObject sender)
	{
		this.GetData.ShowRobbedShellsWindow();
	}

	public void OnSpentWeaponsClick(GameObject sender)
	{
		this.GetData.ShowSpentWeaponWindow();
	}
}
/// <summary>
/// Shows a pirate raid mission: countdown, arrival date, and return and delete buttons. Status
/// values come from SpionMissionStatus.
/// </summary>
public class MissionPirateRaidProgress : BaseRecursiveDataTypeObserverBehaviour<PirateMissionInfo>
{
	[SerializeField]
	private GameObject _returnButton;

	[SerializeField]
	private GameObject _deletButton;

	[SerializeField]
	private UILabel _timeLeft;

	[SerializeField]
	private UILabel _arivalDateTime;

	public override void Init()
	{
		SingleTimer.Instance.OnceASecond += OnUpdate;
		base.Init();
	}

	public override void Dealloc()
	{
		this._timeLeft = null;
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.Dealloc();
	}

	protected override void DataHasChanged(string key, PirateMissionInfo data)
	{
		base.DataHasChanged(key, data);
		this.OnUpdate();
		// The return button first follows the moving status. The branch below then overrides it
		// for finished missions with a result.
		this._returnButton.SetActive(data.status == SpionMissionStatus.MOVING_TO_DESTINATION);
		if (!this.GetData.isInProgress && data.result != null)
		{
			// A finished raid keeps its return button only if it obtained an access level above
			// zero.
			this._returnButton.SetActive(data.result.obtainedAccessLevel > 0);
			this._timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
			// Delete is shown when the mission is no longer in progress and has either a result or
			// is canceled. For example not in progress, no result and canceled gives delete shown,
			// and the return button keeps its status rule.
			this._deletButton.SetActive(true);
		}
		else if (!this.GetData.isInProgress && data.canceled)
			this._deletButton.SetActive(true);
		else
			this._deletButton.SetActive(false);
		if (!((UnityEngine.Object)this._arivalDateTime != (UnityEngine.Object)null))
			return;
		this._arivalDateTime.text = string.Format("{0:dd MMM yyyy  HH:mm:ss}", (object)AppUtils.dateByTimestamp(data.arrivalDate));
	}

	private string ConvertValue(object objValue)
	{
		return string.Format("{0:HH:mm:ss}", objValue);
	}

	private void OnUpdate()
	{
		if (this.GetData == null)
			return;
		if (this.GetData.isInProgress && AppUtils.serverTick < this.GetData.nextUpdateDate)
			this._timeLeft.text = this.ConvertValue((object)(new DateTime() + DateUtils.Substract(AppUtils.dateByTimestamp(this.GetData.arrivalDate), AppGlobalVariables.ShownTime)));
	}
}
/// <summary>
/// Extends the pirate raid row with victory or defeat sprites and an attack button; base widgets
/// are set first.
/// </summary>
public class MissionPirateRaidResults : MissionPirateRaidProgress
{
	[SerializeField]
	private UISprite _sprWinIcon;

	[SerializeField]
	private UISprite _sprWinIconSmall;

	[SerializeField]
	private GameObject _attackBtn;

	protected override void DataHasChanged(string key, PirateMissionInfo data)
	{
		base.DataHasChanged(key, data);
		if (data != null && (UnityEngine.Object)null != (UnityEngine.Object)this._sprWinIcon)
		{
			// RESULT_FAULT selects the defeat sprites; any other result status selects the victory
			// ones.
			this._sprWinIcon.spriteName = data != null && data.resultStatus == MissionResultStatus.RESULT_FAULT ? "defeat-titul" : "victory-titul";
			// The small icon is updated only when the large icon is assigned.
			if ((UnityEngine.Object)this._sprWinIconSmall != (UnityEngine.Object)null)
				this._sprWinIconSmall.spriteName = data != null && data.resultStatus == MissionResultStatus.RESULT_FAULT ? "defeat-mission" : "win-mission";
		}
		if (!((UnityEngine.Object)this._attackBtn != (UnityEngine.Object)null) || data == null || data.destination == null)
			return;
		this._attackBtn.SetActive(DiplomacyService.instance.isEnableAttackOnUserName(data.destination.username));
	}
}
/// <summary>
/// A single sort header button. It holds its sort type and direction and draws its checked state
/// and arrow when the container tells it to.
/// </summary>
public class MissionSortBahaviour : BaseBehaviour
{
	[SerializeField]
	private MissionSortContainerBehaviour _container;

	[SerializeField]
	private MissionUIController _controller;

	[SerializeField]
	private MissionSortType _sortType;

	[SerializeField]
	private UISprite _checkSprite;

	[SerializeField]
	private UISprite _backSprite;

	private bool _forward;

	public void ChangeCheck(bool isChecked)
	{
		((Behaviour)this._checkSprite).enabled = isChecked;
		// Unchecked headers get a grey background of 160 of 255 per channel; checked ones use
		// white.
		this._backSprite.color = isChecked ? Color.white : new Color(0.627451f, 0.627451f, 0.627451f);
	}

	public void ChangeSortDirection(bool asc)
	{
		this._checkSprite.spriteName = asc ? "ico - arrow up filled" : "ico - arrow down filled";
	}

	/// <summary>
	/// Setting Forward always calls the container's SortChange, even when the value is unchanged.
	/// </summary>
	public bool Forward
	{
		get
		{
			return this._forward;
		}
		set
		{
			this._forward = value;
			this._container.SortChange(this);
		}
	}

	public MissionSortType SortType
	{
		get
		{
			return this._sortType;
		}
	}
}
/// <summary>
/// Keeps the single active sort header. _currentSort must be assigned in the inspector, since Start
/// and every change read it.
/// </summary>
public class MissionSortContainerBehaviour : MonoBehaviour
{
	[SerializeField]
	private MissionSortBahaviour _currentSort;

	private void Start()
	{
		// Draws the initial header as checked, with its arrow following its current Forward value.
		this.SortChange(this._currentSort);
	}

	public void SortChange(MissionSortBahaviour sort)
	{
		// Selecting the active header again keeps it checked and points the arrow by its Forward
		// value.
		if ((UnityEngine.Object)this._currentSort == (UnityEngine.Object)sort)
		{
			this._currentSort.ChangeSortDirection(this._currentSort.Forward);
			this._currentSort.ChangeCheck(true);
		}
		else
		{
			// Switching headers unchecks the old one and checks the new one. The new arrow is
			// reset to ascending whatever the new header's Forward holds.
			this._currentSort.ChangeCheck(false);
			this._currentSort = sort;
			this._currentSort.ChangeCheck(true);
			this._currentSort.ChangeSortDirection(true);
		}
	}
}
/// <summary>
/// Shows the countdown of a spy evacuation mission and nothing else.
/// </summary>
public class MissionSpyEvacuationInProgress : BaseRecursiveDataTypeObserverBehaviour<EvacuationSpiesMissionInfo>
{
	[SerializeField]
	private UILabel _timeLeft;

	public override void Init()
	{
		SingleTimer.Instance.OnceASecond += OnUpdate;
		base.Init();
	}

	public override void Dealloc()
	{
		this._timeLeft = null;
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.Dealloc();
	}

	protected override void DataHasChanged(string key, EvacuationSpiesMissionInfo data)
	{
		base.DataHasChanged(key, data);
		// Refreshes the countdown at once on new data instead of waiting for the next timer tick.
		this.OnUpdate();
	}

	private string ConvertValue(object objValue)
	{
		return string.Format("{0:HH:mm:ss}", objValue);
	}

	private void OnUpdate()
	{
		if (this.GetData == null)
			return;
		if (this.GetData.isInProgress && AppUtils.serverTick < this.GetData.nextUpdateDate)
			this._timeLeft.text = this.ConvertValue((object)(new DateTime() + DateUtils.Substract(AppUtils.dateByTimestamp(this.GetData.arrivalDate), AppGlobalVariables.ShownTime)));
	}
}
/// <summary>
/// Shows a spying mission: countdown, result buttons, attack button, and a non-clickable target for
/// alien players.
/// </summary>
public class MissionSpyingProgress : BaseRecursiveDataTypeObserverBehaviour<EspionageMissionInfo>
{
	[SerializeField]
	private UILabel _timeLeft;

	[SerializeField]
	private Collider _destinationPlayerButton;

	[SerializeField]
	private GameObject[] _resultButtons;
    [SerializeField]
    private GameObject _attackButton;

	public override void Init()
	{
		SingleTimer.Instance.OnceASecond += OnUpdate;
		base.Init();
	}

	public override void Dealloc()
	{
		this._timeLeft = null;
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.Dealloc();
	}

	protected override void DataHasChanged(string key, EspionageMissionInfo data)
	{
		base.DataHasChanged(key, data);
		this.OnUpdate();
		// The collider is disabled only for alien targets; this method never enables it again.
		if (data.destination != null && data.destination.playerType == PlayerType.ALIEN && (UnityEngine.Object)this._destinationPlayerButton != (UnityEngine.Object)null)
			this._destinationPlayerButton.enabled = false;
		GameObject[] resultButtons = this._resultButtons;
		for (int index = 0; index < resultButtons.Length; ++index)
			resultButtons[index].SetActive(data.status == SpionMissionStatus.FINISHED);
		// Finished missions show fixed text; OnUpdate above did not write the countdown, since the
		// mission is not in progress.
		if (data.status == SpionMissionStatus.FINISHED)
			this._timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
        if ((UnityEngine.Object)this._attackButton != (UnityEngine.Object)null && data.destination != null)
            this._attackButton.SetActive(DiplomacyService.instance.isEnableAttackOnUserName(data.destination.username));
	}

	private string ConvertValue(object objValue)
	{
		return string.Format("{0:HH:mm:ss}", objValue);
	}

	private void OnUpdate()
	{
		if (this.GetData == null)
			return;
		if (this.GetData.isInProgress && AppUtils.serverTick < this.GetData.nextUpdateDate)
			this._timeLeft.text = this.ConvertValue((object)(new DateTime() + DateUtils.Substract(AppUtils.dateByTimestamp(this.GetData.arrivalDate), AppGlobalVariables.ShownTime)));
	}
}
namespace AstroLords.UI.Missions
{
	/// <summary>
	/// Drives the missions badge and the incoming attack warning from the shown player's mission
	/// statistics.
	/// </summary>
	public class MissionsAlertBehaviour : MonoBehaviour
	{
		[SerializeField]
		private UILabel _missionsCountLabel;

		[SerializeField]
		private GameObject _missionsCountParent;

		[SerializeField]
		private UISprite _incomingAttackWarning;

		[SerializeField]
		private GameObject _incomingAttackParent;

		[SerializeField]
		private UITable _table;

		private PlayerModel _observedPlayer;

		public void OnEnable()
		{
			// The player is stored so OnDisable unsubscribes from the same instance even if
			// CurrPlayer has changed. Counts are read from BaseView2.ShownPlayer, not from this
			// player.
			this._observedPlayer = PlayerModel.CurrPlayer;
			this._observedPlayer.Missions.OnMissionsChange += OnMissionChange;
			BaseView2.OnCurrentIndexBaseChanged += OnMissionsChange;
			OnMissionsChange();
		}

		public void OnDisable()
		{
			this._observedPlayer.Missions.OnMissionsChange -= OnMissionChange;
			this._observedPlayer = null;
			BaseView2.OnCurrentIndexBaseChanged -= OnMissionsChange;
		}

		/// <summary>
		/// Adapts the per-mission event to the full recount.
		/// </summary>
		private void OnMissionChange(MissionInfo changedMission)
		{
			this.OnMissionsChange();
		}

		private void OnMissionsChange()
		{
			MissionsStatistics getStatistics = BaseView2.ShownPlayer.Missions.getStatistics;
			if ((UnityEngine.Object)this._missionsCountLabel != (UnityEngine.Object)null)
				this._missionsCountLabel.text = getStatistics.current.ToString();
			int num = 0;
			// Only incoming attacks that are in progress and not returning count as a live threat.
			foreach (MissionInfo missionInfo in BaseView2.ShownPlayer.Missions.incomingAttacks)
			{
				if (missionInfo.isInProgress && !missionInfo.isReturning)
					++num;
			}
			if ((UnityEngine.Object)this._missionsCountParent != (UnityEngine.Object)null)
				this._missionsCountParent.SetActive(getStatistics.current > 0 || num > 0);
			if ((UnityEngine.Object)this._missionsCountLabel != (UnityEngine.Object)null)
				((Behaviour)this._missionsCountLabel).enabled = getStatistics.current > 0 || num > 0;
			if ((UnityEngine.Object)this._incomingAttackWarning != (UnityEngine.Object)null)
				((Behaviour)this._incomingAttackWarning).enabled = num > 0;
			if ((UnityEngine.Object)this._incomingAttackParent != (UnityEngine.Object)null)
				this._incomingAttackParent.SetActive(num > 0);
			if (!((UnityEngine.Object)this._table != (UnityEngine.Object)null))
				return;
			// Repositions the table so widgets shown or hidden above reflow.
			this._table.Reposition();
		}
	}
}
/// <summary>
/// Pairs a mission type with the localization key of its goal name; instances are immutable.
/// </summary>
public sealed class GoalInfo
{
	public readonly MissionType type;
	public readonly string name;

	public static readonly GoalInfo RobberyGoal = new GoalInfo(MissionType.ROBBERY, "ATTACK_POPUP_ROBBERY");
	public static readonly GoalInfo Capture = new GoalInfo(MissionType.CAPTURE, "ATTACK_POPUP_CAPTURE");
	public static readonly GoalInfo CaptureEmptyAsteroid = new GoalInfo(MissionType.CAPTURE_EMPTY_ASTEROID, "ATTACK_POPUP_CAPTURE_EMPTY");
	public static readonly GoalInfo TransportLordsGoal = new GoalInfo(MissionType.LORDS_RELOCATION, "ATTACK_POPUP_TRANSPORT");
	/// <summary>
	/// These two take their key from EnumUtils.getName of the type instead of a fixed ATTACK_POPUP
	/// string.
	/// </summary>
	public static readonly GoalInfo AssistanceGoal = new GoalInfo(MissionType.ATTACK_ASSISTANCE, EnumUtils.getName<MissionType>(MissionType.ATTACK_ASSISTANCE));
	public static readonly GoalInfo HelpGoal = new GoalInfo(MissionType.SUPPORT, EnumUtils.getName<MissionType>(MissionType.SUPPORT));

	/// <summary>
	/// Looks up the localized text on every read, so no value is cached.
	/// </summary>
	public string getLocalizedName
	{
		get
		{
			return AstroLordsLocalization.getValue(this.name);
		}
	}

	public GoalInfo(MissionType type, string name)
	{
		this.type = type;
		this.name = name;
	}
}
