/*
 * Tints a widget by a toggle's state: the checked colour while checked, the unchecked one
 * otherwise. It follows the checkbox on the same object (its OnActivate message) and can be set
 * directly.
 */
using UnityEngine;

public class UIToggleColor : MonoBehaviour
{
    [SerializeField]
    private UIWidget _target;
    [SerializeField]
    private Color _checkedColor = Color.white;
    [SerializeField]
    private Color _uncheckedColor = Color.grey;

    private bool _isChecked;

    public bool isChecked
    {
        get { return _isChecked; }
        set
        {
            _isChecked = value;
            UIWidget widget = _target != null ? _target : GetComponentInChildren<UIWidget>();
            if (widget != null)
            {
                widget.color = _isChecked ? _checkedColor : _uncheckedColor;
            }
        }
    }

    private void Start()
    {
        UICheckbox checkbox = GetComponent<UICheckbox>();
        isChecked = checkbox != null && checkbox.isChecked;
    }

    private void OnActivate(bool state)
    {
        isChecked = state;
    }
}
