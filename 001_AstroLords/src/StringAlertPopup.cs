/*
 * Alert popup that shows one text; its button closes it.
 */
using UnityEngine;

public class StringAlertPopup : MonoBehaviour
{
    [SerializeField]
    protected UILabel _alertLabel;

    public void SetMessage(string message)
    {
        if (null != _alertLabel)
        {
            _alertLabel.text = message;
        }
    }

    /// <summary>
    /// Triggered from Unity UI
    /// </summary>
    public void OnOkPressed()
    {
        PopUpController.Instance.closePopup();
    }
}
