/*
 * Shows a single-button popup with the given text and reports the OK press to a caller-supplied
 * callback. Show creates the popup through PopUpController and stores the callback; OnOkPressed
 * closes the popup first and then invokes the callback with true.
 */
using System;
using UnityEngine;

public class AgreePopUP : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    UILabel _confirmationText;

    #endregion

    #region Fields

    Action<bool> _response;

    #endregion

    public static void Show(Action<bool> onResponse, string text)
    {
        AgreePopUP popup = PopUpController.Instance.showPopUp("General/AgreePopup").GetComponent<AgreePopUP>();
        popup.transform.localScale = new Vector3(1f, 1f, 1f);
        popup._response = onResponse;
        popup._confirmationText.text = text;
    }

    /// <summary>
    /// Triggered from Unity UI
    /// </summary>
    public void OnOkPressed()
    {
        PopUpController.Instance.closePopup();
        // The callback is optional; a null one means the press only closes the popup.
        if (_response != null) _response(true);
    }
}
