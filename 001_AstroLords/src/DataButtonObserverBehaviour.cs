/*
 * A button that observes a value: on a click (or when told to Send, as UIButtonMessage is) it
 * sends the target the function message with the value it shows; a button whose art sets no target
 * (a popup's button, whose prefab can't point at the scene's controller) sends it to
 * AppFacade.UiSendMessageReceiver, as the game's other observer buttons do.
 */
using UnityEngine;

public class DataButtonObserverBehaviour : BaseDataObserverBehaviour
{
    [SerializeField]
    private GameObject _target;
    [SerializeField]
    private string _functionName;

    private void OnClick()
    {
        if (enabled)
        {
            Send();
        }
    }

    public void Send()
    {
        GameObject target = _target != null ? _target : AppFacade.UiSendMessageReceiver;
        if (target == null || string.IsNullOrEmpty(_functionName))
        {
            return;
        }
        target.SendMessage(_functionName, Data, SendMessageOptions.DontRequireReceiver);
    }
}
