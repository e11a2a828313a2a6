/*
 * A button that observes a value: on a click (or when told to Send, as UIButtonMessage is) it
 * sends the target the function message with the value it shows.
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
        if (_target == null || string.IsNullOrEmpty(_functionName))
        {
            return;
        }
        _target.SendMessage(_functionName, Data, SendMessageOptions.DontRequireReceiver);
    }
}
