/*
 * Sends a named message to a target GameObject whenever this component is enabled or disabled,
 * with both method names set in the Inspector.
 */
using UnityEngine;

public class CallOnEnable : MonoBehaviour
{
    [SerializeField]
    private string _onEnableFuncName;
    [SerializeField]
    private string _onDisableFuncName;
    [SerializeField]
    GameObject _target;

    void OnEnable()
    {
        CallFunc(_onEnableFuncName);
    }

    void OnDisable()
    {
        CallFunc(_onDisableFuncName);
    }

    void CallFunc(string name)
    {
        // Skips when there is no target or no name; DontRequireReceiver avoids an error when the
        // target lacks the method, and this component is passed as the argument.
        if (_target != null && !string.IsNullOrEmpty(name)) _target.SendMessage(name, this, SendMessageOptions.DontRequireReceiver);
    }
}
