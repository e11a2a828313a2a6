/*
 * Shows a mission row where the player may join an allied attack. It passes the mission to child
 * listeners, counts down to arrival once a second and decides whether the assist and delete
 * buttons appear. OnEnable reads the lord limit from MissionConfig and subscribes the timer, and
 * OnDisable removes the subscription. _firstUpdate makes the unknown-captains refresh run once per
 * enabling.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using UnityEngine;

public class MissionAssistanceObserver : BaseRecursiveDataTypeObserverBehaviour<RobberyMissionInfo>
{
    [SerializeField]
    private UILabel _timeLeft;

    [SerializeField]
    private GameObject _assistButton;

    [SerializeField]
    private GameObject _deleteButton;

    [SerializeField]
    private GameObject _battleExistsParent;

    [SerializeField]
    private UILabel _battleDateTime;

    [SerializeField]
    private GameObject _battleNotExistsParent;

    [SerializeField]
    private UILabel _arrivalDateTime;

    private int _involvedLordsLimit;

    private bool _firstUpdate = true;

    
    public override void OnEnable()
    {
        base.OnEnable();
        _involvedLordsLimit = ConfigController.Instance.getConfig<MissionConfig>().involvedLordsLimit;
        SingleTimer.Instance.OnceASecond += OnUpdate;
        _firstUpdate = true;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        SingleTimer.Instance.OnceASecond -= OnUpdate;
    }

    protected override void DataHasChanged(string key, RobberyMissionInfo data)
    {
        base.DataHasChanged(key, data);
        SetValueToListener(data, gameObject);

        // Refresh the timer label right away rather than waiting for the next tick.
        OnUpdate();

        // Assist is offered only while the union mission is still moving, has room for more lords
        // and isn't canceled; e.g. with a limit of 5, four lords leave room and five don't.
        bool activeStatus = (data.status == RobberyMissionStatus.MOVING_TO_DESTINATION)
            && (data.accessory == MissionAccessory.UNION) && (data.getLords.Count < _involvedLordsLimit)
            && (!data.canceled);

        bool hasStarbase = false;

        // Assist also needs at least one own lord on a base with an enabled starbase; without one
        // the button stays hidden whatever the status.
        foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLordsArray)
        {
            if (lord.IsOnBaseWithEnabledStarbase)
            {
                hasStarbase = true;
            }
        }

        if (!hasStarbase)
        {
            activeStatus = false;
        }

        _assistButton.SetActive(activeStatus);

        _deleteButton.SetActive(data.status == RobberyMissionStatus.FINISHED);

        if (_firstUpdate)
        {
            MissionsModel.UpdateMissionIfUnknownCaptainsExist(data);
            _firstUpdate = false;
        }

        MissionMyAttackProgress.UpdateEndsAtBlock(_battleExistsParent, _battleNotExistsParent, _battleDateTime, _arrivalDateTime, data);
    }

    /// <summary>
    /// Updates the timer string.
    /// </summary>
    private void OnUpdate()
    {
        // The timer can fire before any data is set, so a missing mission is skipped.
        if (GetData == null)
        {
            return;
        }

        if (GetData.status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE
            || GetData.status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE)
        {
            _timeLeft.text = AstroLordsLocalization.getValue("WAITING_BATTLE");
            return;
        }

        if (GetData.status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS)
        {
            _timeLeft.text = AstroLordsLocalization.getValue("WAITING_BATTLE_RESULT");
            return;
        }

        if (GetData.status == RobberyMissionStatus.FINISHED)
        {
            _timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
            return;
        }


        if (GetData.isInProgress)
        {
            // After nextUpdateDate the label is left as it was.
            if (AppUtils.serverTick < GetData.nextUpdateDate)
            {
                _timeLeft.text = DateUtils.getTimeDate(new System.DateTime().Add(DateUtils.Substract(AppUtils.dateByTimestamp(GetData.arrivalDate), AppGlobalVariables.ShownTime)));
            }
        }
    }

    public void OnRobbedWeaponsClick(GameObject sender)
    {
        GetData.ShowRobbedShellsWindow();
    }

    public void OnSpentWeaponsClick(GameObject sender)
    {
        GetData.ShowSpentWeaponWindow();
    }
}
