/*
 * Shows a progress bar while waiting for other players. Until Hide is called, the bar fills over
 * BattleWaitingOtherPlayersMaxDuration seconds; if that time passes, the client leaves the battle
 * and enters a captains fight. After Hide, the bar fills the rest of the way during BattleClient's
 * PreAwakeDelay, and the panel is switched off when that delay ends. Awake publishes the instance
 * in the static Instance and shows the panel.
 */
using UnityEngine;

public class WaitForPlayersTip : MonoBehaviour
{
    [SerializeField] private GameObject _parent;
    [SerializeField] private UILabel _progressLabel;
    [SerializeField] private UISlider _progress;

    private float _progressValue = 0;
    
    private float _startTime;

    public static WaitForPlayersTip Instance
    {
        get;
        private set;
    }
    
    private void Awake()
    {
        Instance = this;
        _parent.SetActive(true);
    }

    private bool _preAwaken = false;
    private float _preAwakeProgress = 0f;
    private float _remainingDurationBeforeAwake; 

    private void OnEnable()
    {
        _preAwaken = false;
        _parent.SetActive(true);
        _progressValue = 0;
        _startTime = Time.time;
    }

    public void Hide()
    {
        _preAwaken = true;
        _preAwakeProgress = _progressValue;

        // PreAwakeDelay is scaled by 0.001 to match the seconds used by Time.deltaTime.
        _remainingDurationBeforeAwake = BattleClient.Instance.PreAwakeDelay * 0.001f;

        MonoBehaviourInstance.ExecuteAfterDelay(_remainingDurationBeforeAwake, () =>
        {
            _parent.SetActive(false);
        });
    }

    private void Update()
    {
        if (!_preAwaken)
        {
            _progressValue += Time.deltaTime / ConfigGeneralVisualization.Instance.BattleWaitingOtherPlayersMaxDuration;
        }
        else
        {
            _remainingDurationBeforeAwake -= Time.deltaTime;

            // Interpolates from the frozen progress to 1. Starting at 0.4 with a 2 s delay, after
            // 1 s the bar shows 0.4 + 0.6 × 0.5 = 0.7.
            _progressValue = _preAwakeProgress + (1 - _preAwakeProgress) * (1 - _remainingDurationBeforeAwake / (BattleClient.Instance.PreAwakeDelay * 0.001f));
        }

        if (_progress != null)
        {
            _progress.sliderValue = _progressValue;
        }

        if (_progressLabel != null)
        {
            // The label is clamped to 0–100% even if the raw value runs past 1.
            _progressLabel.text = Mathf.RoundToInt(Mathf.Clamp01(_progressValue) * 100).ToString() + "%";
        }

        if ((!_preAwaken) && (Time.time - _startTime > ConfigGeneralVisualization.Instance.BattleWaitingOtherPlayersMaxDuration))
        {
            BattleClient.ExitBattle();            
            AstroLords.Generals.GeneralController.EnterCaptainsFight(ArenaModel.CurrentGeneralIdForBattle);
        }
    }
}
