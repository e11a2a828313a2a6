/*
 * Runs a Unity popup where the player picks a departure base, a destination base, captains and
 * mission options, and then asks the player's mission model to create the mission. The static Show
 * methods resolve the destination and open the prefab. Init stores the state, InitView sets up the
 * widgets once, and UpdateView recalculates durations, microchip costs and the captain list
 * whenever a selection changes. Sending may first wait for a faction lookup and a confirmation. It
 * then sets a static waiting flag that OnGetGenerals clears, and Update watches that flag to
 * refresh the view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Fractions;

public class SendMissionWithCaptainsPopup : MonoBehaviour
{
    /// <summary>
    /// For LORDS_RELOCATION the caller's destination is thrown away and replaced by another of the
    /// player's own bases, so callers may pass anything for that mission type.
    /// </summary>
    public static void Show(MissionType currentMissionType, long sourceBaseId, DiplomacyBaseInfo destination, string assistedMissionId)
    {
        if (currentMissionType == MissionType.LORDS_RELOCATION)
        {
            destination = GetRelocationDestination(sourceBaseId);
        }

        // Null covers two cases: relocation found no other base with an enabled starbase, or the
        // caller passed null. In both cases the player gets an alert and no popup opens.
        if (destination == null)
        {
            PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES");
            return;
        }

        GameObject prefab = PopUpController.Instance.showPopUp("Diplomacy/SendMissionWithCaptains");
        SendMissionWithCaptainsPopup window = prefab.GetComponent<SendMissionWithCaptainsPopup>();
        // Init runs only if the opened prefab carries this component; without it the popup's
        // widgets are never filled.
        if (window != null)
        {
            window.Init(currentMissionType, sourceBaseId, destination, assistedMissionId);
        }
    }

    /// <summary>
    /// Builds a DiplomacyBaseInfo from attack-popup data, with the relation looked up by the
    /// victim's name. The asteroid id is filled only for an EmptyBaseInfo and is otherwise an empty
    /// string.
    /// </summary>
    public static void Show(MissionAttackPopUpInfo data)
    {
        BaseInfo baseInfo = data.CurrentDestinationBase;
        string asteroidId = string.Empty;
        if (baseInfo is EmptyBaseInfo)
        {
            asteroidId = (baseInfo as EmptyBaseInfo).asteroidId;
        }
        DiplomacyBaseInfo destination = new DiplomacyBaseInfo(baseInfo.id, asteroidId, BaseService<DiplomacyService>.instance.getRelation(data.VictimName, PlayerType.USER), baseInfo.Location, baseInfo.Type);
        Show(data.CurrentMissionType.type, data.SourceBaseId, destination, data.assistanceMissionId);
    }

    [SerializeField]
    private UILabel _missionType;
    [SerializeField]
    private AvatarView _victimView;
    [SerializeField]
    private PopupListWithIcons _accessibleMissionTypes;
    [SerializeField]
    private PopupListWithIcons _assistanceDuration;
    [SerializeField]
    private PopupListWithIcons _departureCombobox;
    [SerializeField]
    private PopupListWithIcons _destinationCombobox;
    [SerializeField]
    private UILabel _duration;
    [SerializeField]
    private UILabel _acceleratedDuration;
    [SerializeField]
    private UILabel _accelerationPrice;
    [SerializeField]
    private UICheckbox _showForAllies;
    [SerializeField]
    private PopupListWithIcons _retreatPercentageCombobox;
    [SerializeField]
    private WaitingArrowWithBlackout _createAttackWaiting;
    [SerializeField]
    private WaitingArrowWithBlackout _createAcceleratedAttackWaiting;
    [SerializeField]
    private WaitingArrowWithBlackout _waiting;
    [SerializeField]
    private GameObject _accelerationBlocker;
    [SerializeField]
    private SelectingCaptainForMissionView _capPrefab;
    [SerializeField]
    private GameObject _noCapsParent;
    [SerializeField]
    private UIGrid _capsGrid;

    private MissionType _currentMissionType;
    /// <summary>
    /// One pooled view per captain of the source base. Index i lines up with index i of the captain
    /// list and the microchip list built in UpdateView.
    /// </summary>
    private readonly List<SelectingCaptainForMissionView> _shownCaps = new List<SelectingCaptainForMissionView>();
    private long _sourceBaseId;
    private DiplomacyBaseInfo _destination;
    /// <summary>
    /// Seconds taken from SupportDurations. It is sent only with SUPPORT missions.
    /// </summary>
    private long _supportDuration;
    private string _assistedMissionId;
    private bool _inited;
    /// <summary>
    /// Static, so it is shared by every instance of the popup. It is set when a create request goes
    /// out and cleared by OnGetGenerals or by a failed response.
    /// </summary>
    private static bool _waitingGetLords;
    /// <summary>
    /// Last frame's value of _waitingGetLords, kept so Update can detect the moment the flag turns
    /// from true to false.
    /// </summary>
    private static bool _prevWaitingGetLords;

    /// <summary>
    /// Fields must be assigned before InitView, because InitView and the combobox setup read them.
    /// UpdateView(true) then resets the captain selection so only the first captain is ticked.
    /// </summary>
    private void Init(MissionType currentMissionType, long sourceBaseId, DiplomacyBaseInfo destination, string assistedMissionId)
    {
        _currentMissionType = currentMissionType;
        _sourceBaseId = sourceBaseId;
        _destination = destination;
        _supportDuration = ConfigGeneralVisualization.Instance.SupportDurations[ConfigGeneralVisualization.Instance.SupportDurations.Count - 1]; // нужно инициализировать продолжительность поддержки по умолчанию чтоб она отображалась корректно
        _assistedMissionId = assistedMissionId;
        InitView();
        UpdateView(true);
    }

    private void OnEnable()
    {
        _inited = false;
    }

    private void InitView()
    {
        // The victim avatar is shown only when the destination belongs to a named player.
        if (!string.IsNullOrEmpty(_destination.relationship.userName))
        {
            _victimView.gameObject.SetActive(true);
            _victimView.SetUser(_destination.relationship.userName);
        }
        else
        {
            _victimView.gameObject.SetActive(false);
        }

        // The player may switch between robbery and capture only for a non-alien target whose base
        // is neither main nor secondary. Index 0 is ROBBERY and index 1 is CAPTURE, the same
        // mapping OnMissionTypeChanged reads back.
        if ((_currentMissionType == MissionType.ROBBERY || _currentMissionType == MissionType.CAPTURE) &&
             !BasesConfig.IsMainOrSecondary(_destination.Type) && _destination.relationship.playerType != PlayerType.ALIEN)
        {
            _accessibleMissionTypes.gameObject.SetActive(true);
            _accessibleMissionTypes.SetItems(
                null,
                new List<string>
                {         
                    MissionConfig.LocalizedMissionType(MissionType.ROBBERY),	                                               
                    MissionConfig.LocalizedMissionType(MissionType.CAPTURE)
                },
                _currentMissionType == MissionType.ROBBERY ? 0 : 1);
            _missionType.gameObject.SetActive(false);
        }
        else
        {
            _accessibleMissionTypes.gameObject.SetActive(false);
            _missionType.gameObject.SetActive(true);
        }

        if (_currentMissionType == MissionType.SUPPORT)
        {
            _assistanceDuration.gameObject.SetActive(true);

            List<string> durStrings = new List<string>();
            foreach (long duration in ConfigGeneralVisualization.Instance.SupportDurations)
            {
                durStrings.Add(duration.ToDayHourMinutesSecondsString());
            }

            // The last duration is preselected, which matches the default _supportDuration set in
            // Init.
            _assistanceDuration.SetItems(null, durStrings, durStrings.Count - 1);
        }
        else
        {
            _assistanceDuration.gameObject.SetActive(false);
        }

        UpdateBasesComboboxes();

        _capPrefab.gameObject.SetActive(false);

        // The checkbox starts from the value saved in PlayerPrefs rather than from any per-mission
        // state.
        _showForAllies.gameObject.SetActive(CanShowForAllies);
        _showForAllies.isChecked = HideMissionFromAllies;

        if (_currentMissionType == MissionType.ROBBERY ||
            _currentMissionType == MissionType.CAPTURE)
        {
            _retreatPercentageCombobox.gameObject.SetActive(true);
            // The entry index times 20 becomes the retreat percentage sent to the server. For
            // example, "NEVER" at index 0 sends 0 and "60%" at index 3 sends 60.
            _retreatPercentageCombobox.SetItems(null, new List<string>
			{
                AstroLordsLocalization.getValue("NEVER"),
                "20%",
                "40%",
                "60%",
                "80%",
            }, 0);
        }
        else
        {
            _retreatPercentageCombobox.gameObject.SetActive(false);
        }

        _createAttackWaiting.Hide();

        _createAcceleratedAttackWaiting.Hide();

        _inited = true;
    }

    /// <summary>
    /// Fills both comboboxes. Each value ArrayList holds base ids as boxed longs, which the change
    /// handlers cast back to long. The departure list holds all of the player's bases, and its
    /// selection stays -1 if _sourceBaseId is not among them.
    /// </summary>
    private void UpdateBasesComboboxes()
    {
        // departure

        List<string> departureIcons = new List<string>();
        List<string> departureNames = new List<string>();
        int selectedDepartureInd = -1;
        int cursor = 0;
        ArrayList departureValues = new ArrayList();

        // bases
        foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases)
        {
            departureValues.Add(baseModel.Id);
            departureIcons.Add(AtlasManager.GetBaseIconPicName(baseModel.Type));
            departureNames.Add(baseModel.Name);
            if (baseModel.Id == _sourceBaseId)
            {
                selectedDepartureInd = cursor;
            }
            cursor++;
        }

        _departureCombobox.SetItems(departureIcons, departureNames, selectedDepartureInd, departureValues);

        // destination

        ArrayList destValues = new ArrayList();
        List<string> destIcons = new List<string>();
        List<string> destNames = new List<string>();
        int selectedDestInd = -1;
        cursor = 0;

        // bases
        if (!string.IsNullOrEmpty(_destination.relationship.userName))
        {
            foreach (DiplomacyBaseInfo baseModel in _destination.relationship.diplomacyBases)
            {
                // For relocation the source base is skipped, so lords cannot be relocated to the
                // base they are leaving.
                if (_currentMissionType == MissionType.LORDS_RELOCATION && baseModel.id == _sourceBaseId)
                {
                    continue;
                }

                destValues.Add(baseModel.id);
                destIcons.Add(AtlasManager.GetBaseIconPicName(baseModel.Type));
                destNames.Add(baseModel.BaseName);
                if (baseModel.id == _destination.id)
                {
                    selectedDestInd = cursor;
                }
                cursor++;
            }
        }

        // current destination base if not exists
        if (!destValues.Contains(_destination.id))
        {
            destValues.Add(_destination.id);
            destIcons.Add(AtlasManager.GetBaseIconPicName(_destination.Type));
            destNames.Add(_destination.BaseName);
            selectedDestInd = destValues.Count - 1;
        }

        // Mathf.Max turns -1 into 0 so the combobox always shows a valid entry.
        _destinationCombobox.SetItems(destIcons, destNames, Mathf.Max(0, selectedDestInd), destValues);

        // If nothing was marked selected, _destination is replaced by the base behind the
        // combobox's shown entry, so the stored state matches what the player sees.
        if (selectedDestInd == -1)
        {
            _destination = _destination.relationship.baseById((long)_destinationCombobox.SelectedItem);
        }
    }

    /// <summary>
    /// Refreshes prices, durations and captains for the current source, destination and mission
    /// type. basesChanged decides whether the captain selection is reset.
    /// </summary>
    private void UpdateView(bool basesChanged)
    {
        int acceleratePrice = MissionConfig.GetAcceleratePrice(_currentMissionType);
        _accelerationPrice.text = acceleratePrice.ToString();
        // A price of -1 means acceleration is unavailable for this mission type, so the blocker
        // covers the accelerated button.
        _accelerationBlocker.SetActive(acceleratePrice == -1);

        _missionType.text = MissionConfig.LocalizedMissionType(_currentMissionType);

        long duration;
        long durationAccelerated;
        List<int> microchips;
        // Durations and microchip costs are computed for the captains of the source base. The
        // microchips list is later indexed in step with those captains.
        CalcDurationAndMicrochips(_currentMissionType, _assistedMissionId, _sourceBaseId, _destination.Location, PlayerModel.CurrPlayer.GetCaptains(_sourceBaseId, false), out duration, out durationAccelerated, out microchips);

        UpdateCaps(basesChanged, microchips);

        _duration.text = duration.ToDayHourMinutesSecondsString();
        _acceleratedDuration.text = durationAccelerated.ToDayHourMinutesSecondsString();

        // The spinner follows the static flag, so a request still pending from earlier keeps the
        // spinner on when the view refreshes.
        if (_waitingGetLords)
        {
            _waiting.ShowWaiting();
        }
        else
        {
            _waiting.Hide();
        }
    }

    private void Update()
    {
        UpdateWaitingGetLords();
    }

    /// <summary>
    /// On the frame the flag falls from true to false, the view refreshes with a reset selection,
    /// since the captains available at the source may have changed after a mission was created.
    /// </summary>
    private void UpdateWaitingGetLords()
    {
        if (!_waitingGetLords && _prevWaitingGetLords)
        {            
            _waiting.Hide();
            UpdateView(true);
        }

        // The previous value is static like the flag, so the edge is detected only once across all
        // instances.
        _prevWaitingGetLords = _waitingGetLords;
    }

    /// <summary>
    /// resetSelection ticks only the first captain; otherwise each view keeps its previous tick.
    /// Each view also receives its captain's microchip cost.
    /// </summary>
    private void UpdateCaps(bool resetSelection, List<int> microchips)
    {
        List<LordInfo> captains = PlayerModel.CurrPlayer.GetCaptains(_sourceBaseId, false);

        // The loop below indexes _shownCaps up to captains.Count, so this call must leave at least
        // that many views.
        AppUtils.AdjustViewsCount(_shownCaps, _capsGrid.gameObject, _capPrefab, captains.Count);

        for (int i = 0; i < captains.Count; i++)
        {
            _shownCaps[i].SetObservedCaptain(captains[i].Id, resetSelection ? i == 0 : _shownCaps[i].IsSelected, microchips[i]);
        }

        // A base with zero captains shows the placeholder object instead of the grid.
        _noCapsParent.SetActive(captains.Count == 0);

        MonoBehaviourInstance.RepositionAfterSmallDelay(_capsGrid);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Reverses the index mapping set in InitView: index 0 is ROBBERY and anything else is CAPTURE.
    /// </summary>
    public void OnMissionTypeChanged()
    {
        _currentMissionType = _accessibleMissionTypes.SelectedInd == 0 ? MissionType.ROBBERY : MissionType.CAPTURE;
        UpdateView(false);
    }

    public void OnSupportDurationChanged()
    {
        // The selected index points into SupportDurations, because the labels were built from that
        // list in the same order.
        _supportDuration = ConfigGeneralVisualization.Instance.SupportDurations[_assistanceDuration.SelectedInd];
        UpdateView(false);
    }

    public void OnSourceBaseChanged()
    {
        // The departure values are boxed longs, so this cast matches what UpdateBasesComboboxes
        // stored.
        _sourceBaseId = (long)_departureCombobox.SelectedItem;

        // Only relocation destinations depend on the source base, since the source is excluded
        // from them.
        if (_currentMissionType == MissionType.LORDS_RELOCATION)
        {
            UpdateBasesComboboxes();
        }

        UpdateView(true);
    }

    public void OnDestinationBaseChanged()
    {
        // An EMPTY destination has only one possible entry, so combobox changes are ignored.
        if (_destination.Type == BasesConfig.BaseType.EMPTY)
        {
            return;
        }

        _destination = _destination.relationship.baseById((long)_destinationCombobox.SelectedItem);

        if (_currentMissionType == MissionType.LORDS_RELOCATION)
        {
            UpdateBasesComboboxes();
        }

        UpdateView(true);
    }

    private bool CanShowForAllies
    {
        // The checkbox is offered only for robbery and capture, and only when the player belongs
        // to at least one union.
        get { return (_currentMissionType == MissionType.ROBBERY || _currentMissionType == MissionType.CAPTURE) && BaseService<DiplomacyService>.instance.unions.Count > 0; }
    }

    public void OnSendPressed()
    {
        SendCreateMission(false);
    }

    public void OnSendAcceleratedPressed()
    {
        SendCreateMission(true);
    }

    /// <summary>
    /// Static entry point that clears the waiting flag. The next Update of an open popup then
    /// refreshes its view.
    /// </summary>
    public static void OnGetGenerals()
    {
        _waitingGetLords = false;
    }

    /// <summary>
    /// For accelerated sends, the duration is recomputed and the send stops with an alert if it is
    /// at or below the minimum. Hostile mission types may then require a faction confirmation
    /// before the mission is created.
    /// </summary>
    private void SendCreateMission(bool isAccelerated)
    {
        if (isAccelerated)
        {
            long duration;
            long durationAccelerated;
            List<int> microchips;
            CalcDurationAndMicrochips(_currentMissionType, _assistedMissionId, _sourceBaseId, _destination.Location, PlayerModel.CurrPlayer.GetCaptains(_sourceBaseId, false), out duration, out durationAccelerated, out microchips);

            if (ShowCantAccelerateMinDurationIfNeeded(duration, _currentMissionType))
            {
                return;
            }
        }

        // The faction check runs only for ROBBERY, CAPTURE and ATTACK_ASSISTANCE, and only when
        // FractionsUnderDevelopment is false.
        if ((_currentMissionType == MissionType.ROBBERY || _currentMissionType == MissionType.CAPTURE ||
             _currentMissionType == MissionType.ATTACK_ASSISTANCE) && !ConfigGeneralVisualization.Instance.FractionsUnderDevelopment)
        {
            string destUserName = _destination.relationship.userName;
            // When assisting another mission, the player checked is the destination owner of the
            // assisted mission, not the owner of the selected base.
            if (!string.IsNullOrEmpty(_assistedMissionId))
            {
                RobberyMissionInfo m = PlayerModel.CurrPlayer.Missions.getMissionById(_assistedMissionId) as RobberyMissionInfo;
                destUserName = m.FlightDestinationUsername;
            }

            // The player's faction is fetched asynchronously, so mission creation happens inside
            // this callback.
            PlayerShortInfoManager.Get(destUserName, delegate (PlayerShortInfoManager.PlayerShortModel info)
            {
                string destFractionName = info.Fraction;
                bool isFromUnion = PlayerModel.CurrPlayer.Fraction.Config.Union.Contains(destFractionName);
                bool isFromThatFraction = PlayerModel.CurrPlayer.Fraction.Name == destFractionName;
                // A faction that is neither the player's own nor in its union is cleared, and the
                // mission goes ahead with no prompt.
                if (!isFromThatFraction && !isFromUnion)
                {
                    destFractionName = string.Empty;
                }
                if (string.IsNullOrEmpty(destFractionName))
                {
                    CreateMissionFractionConfirmed(isAccelerated);
                }
                else
                {
                    // A target in the player's own faction gets the own-faction message and
                    // penalty. A target in the union gets the union message and penalty. The
                    // %duration% placeholder is filled with the penalty duration.
                    string message = AstroLordsLocalization.getValue(isFromUnion ? "FRACTION_ALLY_ATTACK_CONFIRMATION" : "FRACTION_OWN_ATTACK_CONFIRMATION");
                    long penaltyDuration = isFromUnion ? FractionsConfig.Instance.UnionFractionAttackPenaltyDuration : FractionsConfig.Instance.OwnFractionAttackPenaltyDuration;
                    message = message.Replace("%duration%", penaltyDuration.ToDayHourMinutesSecondsString());
                    ConfirmationPopup.Show(
                        delegate(bool confirmed)
                        {
                            // Declining only closes the confirmation; the mission popup stays open
                            // and nothing is sent.
                            if (confirmed)
                            {
                                CreateMissionFractionConfirmed(isAccelerated);
                            }
                        }, message);
                }
            });

            // Returning here stops the unconditional creation below from firing before the
            // asynchronous check finishes.
            return;
        }

        CreateMissionFractionConfirmed(isAccelerated);
    }

    /// <summary>
    /// Sets the shared waiting flag, shows the spinner for the pressed button, and sums the
    /// microchip consumption of active, ticked captain views. It then dispatches to the create call
    /// for the current mission type.
    /// </summary>
    private void CreateMissionFractionConfirmed(bool isAccelerated)
    {
        _waitingGetLords = true;

        if (isAccelerated)
        {
            _createAcceleratedAttackWaiting.ShowWaiting();
        }
        else
        {
            _createAttackWaiting.ShowWaiting();
        }

        int allCaptainsMicrochips = 0;
        List<long> captains = new List<long>();
        foreach (SelectingCaptainForMissionView capt in _shownCaps)
        {
            if (!capt.gameObject.activeSelf)
            {
                continue;
            }
            if (!capt.IsSelected)
            {
                continue;
            }
            allCaptainsMicrochips += capt.Consumption;
            captains.Add(capt.CaptainId);
        }

        bool hideMissionFromAllies = _showForAllies.isChecked;
        // The combobox index times 20 gives the retreat percentage. This line also runs for
        // mission types whose combobox is hidden.
        int retreatPercentage = _retreatPercentageCombobox.SelectedInd*20;

        // These are separate ifs, but the mission type matches at most one of them. A type not
        // listed here sends nothing and leaves the spinner and flag set.
        if (_currentMissionType == MissionType.ROBBERY)
        {
            MissionDestinationBaseInfo victimModel = new MissionDestinationBaseInfo(_destination.relationship.userName, _destination.id, PlayerType.USER);
            // Robbery overrides the victim's player type using the target's name; capture and
            // support keep USER.
            victimModel.playerType = DiplomacyService.GetPlayerTypeFromName(_destination.relationship.userName);
            PlayerModel.CurrPlayer.Missions.createRobbery(_sourceBaseId, retreatPercentage, isAccelerated, victimModel, captains, allCaptainsMicrochips, hideMissionFromAllies, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.CAPTURE)
        {
            MissionDestinationBaseInfo victimModel = new MissionDestinationBaseInfo(_destination.relationship.userName, _destination.id, PlayerType.USER);
            PlayerModel.CurrPlayer.Missions.createCapture(_sourceBaseId, retreatPercentage, isAccelerated, victimModel, captains, allCaptainsMicrochips, hideMissionFromAllies, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.ATTACK_ASSISTANCE)
        {
            // Assistance does not pass the acceleration flag or the hide-from-allies flag.
            PlayerModel.CurrPlayer.Missions.createAssistance(_sourceBaseId, _assistedMissionId, captains, retreatPercentage, allCaptainsMicrochips, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.CAPTURE_EMPTY_ASTEROID)
        {
            // Empty asteroids are addressed by their string id rather than a numeric base id.
            PlayerModel.CurrPlayer.Missions.createCaptureEmptyAsteroid(_sourceBaseId, isAccelerated, _destination.StringId, captains, allCaptainsMicrochips, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.LORDS_RELOCATION)
        {
            PlayerModel.CurrPlayer.Missions.createLordsRelocation(_sourceBaseId, _destination.id, isAccelerated, captains, allCaptainsMicrochips, OnCreateMissionResponse);
        }

        if (_currentMissionType == MissionType.SUPPORT)
        {
            MissionDestinationBaseInfo victimModel = new MissionDestinationBaseInfo(_destination.relationship.userName, _destination.id, PlayerType.USER);
            // Only support missions carry the chosen support duration.
            PlayerModel.CurrPlayer.Missions.createHelpMission(_sourceBaseId, retreatPercentage, isAccelerated, victimModel, captains, _supportDuration, allCaptainsMicrochips, OnCreateMissionResponse);
        }
    }

    /// <summary>
    /// A null mission means the request failed, so the waiting flag is cleared here. On success the
    /// flag stays set until OnGetGenerals clears it. Both button spinners are hidden either way.
    /// </summary>
    private void OnCreateMissionResponse(MissionInfo mission)
    {
        if (mission == null)
        {
            _waitingGetLords = false;
        }
        _createAttackWaiting.Hide();
        _createAcceleratedAttackWaiting.Hide();

        if (mission != null)
        {
            PopUpController.Instance.closePopup();
            PopUpController.Instance.closeAllPopups(); //иначе в случае открытого поп-апа только что выбранной цели он перекроет информационный, и будет не видно, как лететть захватчик
        }
    }

    public static bool HideMissionFromAllies
    {
        // Defaults to true when the key has never been saved. The value is stored as
        // bool.ToString(), so only the text "True" reads back as true.
        get { return !PlayerPrefs.HasKey("HideMissionFromAllies") || PlayerPrefs.GetString("HideMissionFromAllies") == true.ToString(); }
        set { PlayerPrefs.SetString("HideMissionFromAllies", value.ToString()); }
    }

    private void OnHideMissionsFromAliesClick(bool isChecked)
    {
        HideMissionFromAllies = isChecked;
    }

    /// <summary>
    /// Returns true after showing an alert when the duration is not longer than the mission type's
    /// minimum arrival time. For example, with a minimum of 60 a duration of 60 is blocked and 61
    /// passes.
    /// </summary>
    public static bool ShowCantAccelerateMinDurationIfNeeded(long duration, MissionType type)
    {
        if (duration <= MissionConfig.Instance.GetMinArrivalTime(type))
        {
            PopUpController.Instance.showAlertWithMessageKey("ALERT_MIN_TRAVELIG_TIME");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets the normal and accelerated durations from two GetMissionPrice calls. Only the normal
    /// call's multiplier is used for each captain's microchip cost, so costs do not change with
    /// acceleration. The assisted mission is looked up only for ATTACK_ASSISTANCE and is null
    /// otherwise.
    /// </summary>
    public static void CalcDurationAndMicrochips(MissionType missionType, string assistedMissionId,
        long sourceBaseId, IReadonlyOortLocationModel destinationPos, List<LordInfo> caps,
        out long duration, out long durationAccelerated, out List<int> microchips)
    {
        MissionInfo assistedMission = null;
        if (missionType == MissionType.ATTACK_ASSISTANCE)
        {
            assistedMission = PlayerModel.CurrPlayer.Missions.getMissionById(assistedMissionId);
        }
        
        long microchipsConsumptionMultiplier;
        MissionPriceCalculator.GetMissionPrice(sourceBaseId, destinationPos, missionType, assistedMission, false, out duration, out microchipsConsumptionMultiplier);
        long acceleratedMicrochipsConsumptionMultiplier;
        MissionPriceCalculator.GetMissionPrice(sourceBaseId, destinationPos, missionType, assistedMission, true, out durationAccelerated, out acceleratedMicrochipsConsumptionMultiplier);

        microchips = new List<int>();
        // One cost per captain, in the same order as caps, which UpdateCaps relies on when it
        // indexes by i.
        for (int i = 0; i < caps.Count; i++)
        {
            int microchip = MissionPriceCalculator.CalcMicrochipsConsumptionInMission(PlayerModel.CurrPlayer.GetGeneralById(caps[i].Id), microchipsConsumptionMultiplier);
            microchips.Add(microchip);
        }
    }

    /// <summary>
    /// Returns the first base, in the order of the player's base list, that is not the source and
    /// has an enabled starbase. Returns null when there is none.
    /// </summary>
    private static DiplomacyBaseInfo GetRelocationDestination(long sourceBaseId)
    {
        foreach (IReadonlyBaseModel bm in PlayerModel.CurrPlayer.Bases)
        {
            if (bm.Id == sourceBaseId || !bm.Starbase.Enabled)
            {
                continue;
            }

            return new DiplomacyOwnBaseInfo(bm.Id);
        }

        return null;
    }
}
