/*
 * "Please wait" overlay shown while a request is on its way. Show puts it over the last active UI
 * root and Hide takes it away; it is not on the popup stack, so opening and closing popups leaves
 * it alone. It shows the seconds waited and hides itself when the wait passes its limit.
 */
using UnityEngine;

public class WaitingTimerPopup : MonoBehaviour
{
    private const string PrefabName = "General/WaitingTimerPopup";

    [SerializeField]
    private UILabel _timerLabel;

    [SerializeField]
    private float _maxWaitingSeconds = 30f;

    private static WaitingTimerPopup _instance;

    private float _shownAt;

    public static void Show()
    {
        if (null == _instance)
        {
            _instance = create();
        }
        _instance._shownAt = Time.time;
        _instance.gameObject.SetActive(true);
        _instance.updateTimer(0f);
    }

    public static void Hide()
    {
        if (null != _instance)
        {
            _instance.gameObject.SetActive(false);
        }
    }

    private static WaitingTimerPopup create()
    {
        GameObject root = PopUpController.GetLastActiveUIRoot();
        GameObject prefab = Resources.Load(PopUpController.UIPath + PrefabName) as GameObject;
        if (null == prefab)
        {
            prefab = Resources.Load(PopUpController.UIPathAlt + PrefabName) as GameObject;
        }

        GameObject popUp = null != prefab ? NGUITools.AddChild(root, prefab) : NGUITools.AddChild(root);
        popUp.name = PrefabName;
        WaitingTimerPopup component = popUp.GetComponent<WaitingTimerPopup>();
        return null != component ? component : popUp.AddComponent<WaitingTimerPopup>();
    }

    private void Update()
    {
        float waited = Time.time - _shownAt;
        if (waited >= _maxWaitingSeconds)
        {
            Hide();
            return;
        }
        updateTimer(waited);
    }

    private void updateTimer(float waited)
    {
        if (null != _timerLabel)
        {
            _timerLabel.text = Mathf.FloorToInt(waited).ToString();
        }
    }
}
