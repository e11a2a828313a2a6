/*
 * Shows one mission battle the player is waiting for: attack or defense art, the enemy avatar, a
 * countdown in seconds, and either a queue panel or a join panel. Init sets the mission id and the
 * visuals. After that, Update polls the queue state every frame, expires the queue refresh arrow
 * and redraws the timer. The mission is looked up by id on every access, so the view reads the
 * current model.
 */
using Assets.Scripts.AstroLords.Config;
using InGame.Missions;
using UnityEngine;

public class WaitingMissionBattleView : MonoBehaviour
{
    /// <summary>
    /// Both values are milliseconds: the warning sound marks the last five seconds, and a manual
    /// queue refresh keeps its waiting arrow for up to ten seconds.
    /// </summary>
    private const long WarningSoundRemainingTime = 5000;
    private const long AllowedUpdateMissionInQueueInterval = 10000;

    [SerializeField] private GameObject _joiningBattleParent;
    [SerializeField] private GameObject _inQueueParent;
    [SerializeField] private WaitingArrowWithBlackout _inQueueUpdateWaiting;

    [SerializeField] private GameObject _backMyAttack;
    [SerializeField] private GameObject _backMyDefense;
    [SerializeField] private UISprite _icoMyAttack;
    [SerializeField] private UISprite _icoMyDefense;
    [SerializeField] private UISprite _icoMyAlienDefense;

    [SerializeField] private UILabel _timer;

    [SerializeField] private GameObject _avatarParent;
    [SerializeField] private AvatarView _avatar;

    private string _missionId;
    private bool _shownInQueue;
    private long _prevRemainingTime;
    private long _lastUpdateMissionInQueue;

    private AstroLords.Domain.Missions.MissionInfo Mission { get { return AstroLords.Player.PlayerModel.CurrPlayer.Missions.getMissionById(_missionId); } }

    public void Init(bool myAttack, bool vsAlien, string enemyUsername, bool isInQueue, string missionId)
    {
        gameObject.SetActive(true);
        _missionId = missionId;

        _backMyAttack.SetActive(myAttack);
        _backMyDefense.SetActive(!myAttack);

        _icoMyAttack.gameObject.SetActive(myAttack);
        // On defense the alien icon shows against aliens and the player icon otherwise, and the
        // avatar is hidden against aliens.
        _icoMyDefense.gameObject.SetActive(!myAttack && !vsAlien);
        _icoMyAlienDefense.gameObject.SetActive(!myAttack && vsAlien);

        _avatarParent.gameObject.SetActive(!vsAlien);
        _avatar.SetUser(enemyUsername, null);

        UpdateInQueue(isInQueue);
        UpdateTimer();
    }

    private void UpdateInQueue(bool inQueue)
    {
        _shownInQueue = inQueue;
        if (_joiningBattleParent != null)
        {
            _joiningBattleParent.SetActive(!_shownInQueue);
        }

        if (_inQueueParent != null)
        {
            _inQueueParent.SetActive(_shownInQueue);
        }
    }

    private void Update()
    {
        UpdateInQueueStatus();
        UpdateWaitingInQueue();
        UpdateTimer();
    }

    private void UpdateInQueueStatus()
    {
        // Polling happens only while the view shows the queue. Once the mission leaves the queue
        // the join panel replaces it, and only a new Init can bring the queue back.
        if (!_shownInQueue)
        {
            return;
        }

        _shownInQueue = WaitingMissionBattlesView.GetShownInQueue(Mission);
        if (_shownInQueue)
        {
            return;
        }

        UpdateInQueue(false);
    }

    private void UpdateTimer()
    {
        if (string.IsNullOrEmpty(_missionId))
        {
            return;
        }

        // Remaining milliseconds are clamped at zero and shown as whole seconds, so 12345 becomes
        // 12.
        long remainingTime = MathHlp.Max(0, Mission.nextUpdateDate - AppGlobalVariables.ServerTick);
        _timer.text = (int)Mathf.Max(0, remainingTime*0.001f) + "";

        // The sound plays once, on the frame the remaining time drops below 5000. The previous
        // value starts at 0, so a view opened with under five seconds left stays silent.
        if (remainingTime < WarningSoundRemainingTime && _prevRemainingTime >= WarningSoundRemainingTime)
        {
            SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.mission_attack_timer);
        }
        _prevRemainingTime = remainingTime;
    }

    private void UpdateWaitingInQueue()
    {
        if (!_inQueueParent.gameObject.activeSelf || !_inQueueUpdateWaiting.IsShown)
        {
            return;
        }

        // The arrow stays until ten seconds after the click: clicked at tick 100000, it is hidden
        // from tick 110000.
        if (_lastUpdateMissionInQueue + AllowedUpdateMissionInQueueInterval > AppGlobalVariables.ServerTick)
        {
            return;
        }

        _inQueueUpdateWaiting.Hide();
    }

    public void OnUpdateQueueClick()
    {
        _inQueueUpdateWaiting.ShowWaiting();
        _lastUpdateMissionInQueue = AppGlobalVariables.ServerTick;
        AstroLords.Player.PlayerModel.CurrPlayer.Missions.ForceUpdateMission(Mission);
    }

    public void OnJoinBattleClick()
    {
        MissionBattleLobbyView.Show(_missionId);
    }
}
