using UnityEngine;

/// <summary>
/// A radio button: a click checks it and makes its RadioButtonController uncheck the others.
/// </summary>
public class RadioButtonHandler : MonoBehaviour
{
    [SerializeField]
    private UICheckbox _checkbox;

    public RadioButtonController Controller { get; set; }

    public bool IsChecked { get; private set; }

    /// <summary>
    /// Sets the state without telling the controller.
    /// </summary>
    public void SetCheckProgramatically(bool isChecked)
    {
        IsChecked = isChecked;
        if (_checkbox != null)
        {
            _checkbox.isChecked = isChecked;
        }
    }

    private void OnClick()
    {
        SetCheckProgramatically(true);
        if (Controller != null)
        {
            Controller.OnChecked(this);
        }
    }
}
