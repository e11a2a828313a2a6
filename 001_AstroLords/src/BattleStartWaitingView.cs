/*
 * Popup shown while a battle is starting; it shows a random localized tip with a scale-in and
 * particle effect every few seconds and disables alerts while open. A static flag records whether
 * it is open, so Show does not open a second copy.
 */
using UnityEngine;

public class BattleStartWaitingView : MonoBehaviour
{
    private static bool _opened;

    private float _tipTimer;
    private int _tipIndex;
    private int _tipsCount;
    
    [SerializeField]
    private UILabel _tipLabel;

    private float _tipDelay = 4f;

    [SerializeField]
    private ParticleSystem _showTextParticles;

    public static void Show()
    {
        // Nothing opens while already open, once a battle is entered, or before popups are ready
        // outside a scene change.
        if (_opened)
            return;
        
        if (BattleClient.BattleEntered)
        {
            return;
        }

        if (!PopUpController.Instance.PopupsInitedNotBetweenScene)
            return;

        PopUpController.Instance.showPopUp("Battle/BattleStartWaiting").GetComponent<BattleStartWaitingView>();
    }

    void OnEnable()
    {
        _opened = true;
        // Starting the timer at the delay makes the first tip appear on the first frame.
        _tipTimer = _tipDelay;
        _tipsCount = GetTipsCount();
        AlertsManager.SetEnabled(false);
    }

    void OnDisable()
    {
        Debug.Log("BattleStartWaitingView.OnDisable");
        _opened = false;
        AlertsManager.SetEnabled(true);
    }

    void Update()
    {
        if (_tipTimer >= _tipDelay)
        {
            // Random.Range with integers excludes the upper bound, so the count, which is the
            // first missing key, is never picked.
            _tipIndex = Random.Range(1, _tipsCount);
            _tipLabel.text = AstroLordsLocalization.getFormat("WAITING_BATTLE_TIP_{0}", _tipIndex);
            iTween.ScaleFrom(_tipLabel.gameObject, Vector3.zero, 1f);
            _showTextParticles.Play(true);
            _tipTimer = 0f;
        }
        _tipTimer += Time.deltaTime;
    }

    private int GetTipsCount()
    {
        // Probes keys upward until localization returns the key unchanged, meaning it is missing;
        // with tips 1 to 5 it returns 6. The probe stops at 100.
        int i = 1;
        for (; i < 100; i++)
        {
            string key = string.Format("WAITING_BATTLE_TIP_{0}", i);
            string check = AstroLordsLocalization.getValue(key);
            if (check == key)
                return i;
        }

        return i;
    }
}
