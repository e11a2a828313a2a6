/*
 * Shows an incoming robbery mission row. The mission status and result decide which buttons, tips
 * and blocks are visible, and a label counts down to arrival. DataHasChanged sets up the layout on
 * each data change. OnUpdate is hooked to the once-a-second timer from Init until Dealloc and
 * rewrites only the status or time label. _firstUpdate, reset in OnEnable, makes the
 * unknown-captains refresh run once per enabling, and the click handlers pass straight through to
 * the mission data's windows.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using UnityEngine;
using AstroLords.Player;

public class IncomingAttackInProgressObserver : BaseRecursiveDataTypeObserverBehaviour<RobberyMissionInfo>
{
    [SerializeField]
    private GameObject[] _resultButtons;

    [SerializeField]
    private GameObject[] _finishedButtons;

    [SerializeField]
    private UILabel _timeLeft;

    [SerializeField]
    private GameObject _attackButton;

    [SerializeField]
    private GameObject _checkbox;

    [SerializeField]
    private GameObject _alienWasDestroedTip;

    [SerializeField]
    private GameObject _battleExistsParent;

    [SerializeField]
    private UILabel _battleDateTime;

    [SerializeField]
    private GameObject _battleNotExistsParent;

    [SerializeField]
    private UILabel _arrivalDateTime;

    private bool _firstUpdate = true;

    public override void Init()
    {
        // Subscribed in Init rather than OnEnable, so the label keeps updating while the object is
        // disabled, until Dealloc unsubscribes.
        SingleTimer.Instance.OnceASecond += OnUpdate;
        base.Init();
    }

    public override void Dealloc()
    {
        _timeLeft = null;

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

        foreach (GameObject button in _finishedButtons)
        {
            button.SetActive(data.status == RobberyMissionStatus.FINISHED);
        }


        // Result buttons need both a finished or returning status and a non-null result; e.g.
        // RETURNING without a result hides them.
        if (((data.status == RobberyMissionStatus.FINISHED) || (data.status == RobberyMissionStatus.RETURNING)) && (data.result != null))
        {
            foreach (GameObject button in _resultButtons)
            {
                GameObjectUtils.setActive(button, true);
            }
        }
        else
        {
            foreach (GameObject button in _resultButtons)
            {
                GameObjectUtils.setActive(button, false);
            }
        }

        if (_attackButton != null && data != null)
        {
            _attackButton.SetActive(DiplomacyService.instance.isEnableAttackOnUserName(data.userName));
        }
        
        // A cancel tip applies only to a finished mission whose result status is CANCELED but
        // whose canceled flag is unset; the tip text then depends on whether the other side is an
        // alien.
        var isCancel = data != null && data.status == RobberyMissionStatus.FINISHED
            && data.resultStatus == MissionResultStatus.CANCELED
            && !data.canceled;
        GameObjectUtils.setActive(_alienWasDestroedTip, isCancel);      
        if (isCancel)
        {
            _alienWasDestroedTip.GetComponent<UILabel>().text = GetCancelCausesTip(data.playerType == PlayerType.ALIEN);
        }



        if (data != null && data.status == RobberyMissionStatus.FINISHED)
        {
            // Finished missions move the time label to local y 8; other statuses leave its
            // position unchanged.
            GameObjectUtils.setLocalYPosition(_timeLeft.transform, 8);    
        }
        

        GameObjectUtils.setActive(_checkbox, data.status == RobberyMissionStatus.FINISHED);


        // Runs once after each enabling, on the first data change.
        if (_firstUpdate)
        {
            MissionsModel.UpdateMissionIfUnknownCaptainsExist(data);
            _firstUpdate = false;
        }

        // In the cancel case both battle blocks are hidden instead of showing the ends-at info.
        if (!isCancel)
        {
            MissionMyAttackProgress.UpdateEndsAtBlock(_battleExistsParent, _battleNotExistsParent, _battleDateTime, _arrivalDateTime, data);
        }
        else
        {
            if (_battleExistsParent != null)
            {
                _battleExistsParent.SetActive(false);
            }
            if (_battleNotExistsParent != null)
            {
                _battleNotExistsParent.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Picks the localized reason: "alien destroyed" for aliens, "starbase disabled" for everyone
    /// else.
    /// </summary>
    public static string GetCancelCausesTip(bool isAlien)
    {
        if (isAlien)
        {
            return AstroLordsLocalization.getValue("ALIEN_WAS_DESTROYED_TIP");
        }
        else
        {
            return AstroLordsLocalization.getValue("STARBASE_WAS_DISABLE_TIP");
        }
    }
    
    /// <summary>
    /// Updates the timer string.
    /// </summary>
    private void OnUpdate()
    {


        // Waiting and finished statuses show fixed text and return before the countdown, checked
        // in this order.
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
            // The countdown is rewritten only before nextUpdateDate; after that the label keeps
            // its last text.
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
