/*
 * A click-toggled checkbox with checked, unchecked and uncertain looks. OnClick flips between
 * checked and unchecked, then sends _functionName to _target. The Checked setter and SetState
 * change the look without notifying. Awake applies the inspector default only if no state was set
 * earlier.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CheckboxWith3States : MonoBehaviour
{
    public enum States
    {
        Checked,
        Unchecked,
        Uncertain
    }

    [SerializeField]
    private UISprite _check;

    [SerializeField]
    private UISprite _uncertainCheck;

    [SerializeField]
    private States _defaultState;

    [SerializeField]
    private GameObject _target;

    [SerializeField]
    private string _functionName;

    private States _state;

    /// <summary>
    /// Set by every SetState call, so a state set before Awake is not overwritten by the default.
    /// </summary>
    private bool _stateInited;

    public bool Checked
    {
        set
        {
            if (value)
            {
                SetState(States.Checked);
            }
            else
            {
                SetState(States.Unchecked);
            }
        }
    }

    public States State
    {
        get { return _state; }
    }

    private void Awake()
    {
        if (!_stateInited)
        {
            this.SetState(_defaultState);
        }
    }
    
    public void OnClick()
    {
        // Uncertain is treated as not checked, so a click turns it into Checked.
        if (State == States.Checked)
        {
            SetState(States.Unchecked);
        }
        else
        {
            SetState(States.Checked);
        }
        // The message goes out after the state change, so the receiver sees the new state; a
        // missing receiver is not an error.
        if (_target != null && !string.IsNullOrEmpty(_functionName))
        {
            _target.SendMessage(_functionName, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SetState(States state)
    {
        this._stateInited = true;
        _state = state;
        _check.gameObject.SetActive(_state == States.Checked);
        // The uncertain sprite is optional, while the check sprite is toggled on every state
        // change.
        if (_uncertainCheck != null)
        {
            _uncertainCheck.gameObject.SetActive(_state == States.Uncertain);
        }
    }
}
