/*
 * Yes/no confirmation popup with an optional cancel control, plus a variant with custom labels for
 * the two choices. The static Show methods open a prefab through PopUpController, fill in its
 * texts and store the callbacks. Yes and No go through Respond, Cancel and Hide through Cancel,
 * and each closes the popup before invoking its callback; OnClosePressed closes without any
 * callback.
 */
using System;
using UnityEngine;

public class ConfirmationPopup : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    UILabel _confirmationText;
    [SerializeField]
    GameObject _cancelParent;

    [SerializeField]
    StretchByContent _stretchContent;

    [SerializeField]
    UILabel _selectTrueText;
    [SerializeField]
    UILabel _selectFalseText;

    #endregion

    #region Fields

    Action<bool> _onResponse;
    Action _onCancel;

    #endregion

    public static void Show(Action<bool> onResponse, string text)
    {
        // The short form has no cancel callback and hides the cancel controls.
        Show(onResponse, null, text, false);
    }

    public static void Show(Action<bool> onResponse, Action onCancel, string text, bool canCancel)
    {
        ConfirmationPopup popup = PopUpController.Instance.showPopUp("General/ConfirmPopup").GetComponent<ConfirmationPopup>();
        popup.transform.localScale = new Vector3(1f, 1f, 1f);
        popup._onResponse = onResponse;
        popup._onCancel = onCancel;
        popup._confirmationText.text = text;
        // The cancel controls are optional in the prefab.
        if (popup._cancelParent != null) popup._cancelParent.SetActive(canCancel);
        // Stretching starts 0.1 seconds after the text is set rather than in the same frame; the
        // null check runs at that time.
        MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () => { if (popup._stretchContent != null) popup._stretchContent.StartStretching(); });
    }

    /// <summary>
    /// Uses a separate prefab and assigns no cancel callback.
    /// </summary>
    public static void ShowSelectBool(Action<bool> onResponse, string text, string trueOptionText, string falseOptionText)
    { 
        ConfirmationPopup popup = PopUpController.Instance.showPopUp("General/SelectBoolPopup").GetComponent<ConfirmationPopup>();
        popup.transform.localScale = new Vector3(1f, 1f, 1f);
        popup._onResponse = onResponse;
        popup._confirmationText.text = text;
        popup._selectTrueText.text = trueOptionText;
        popup._selectFalseText.text = falseOptionText;
    }


    /// <summary>
    /// Triggered from Unity UI
    /// </summary>
    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Behaves exactly like a cancel press, including the cancel callback.
    /// </summary>
    public void Hide()
    {
        Cancel();
    }

    /// <summary>
    /// Triggered from Unity UI
    /// </summary>
    public void OnYesPressed()
    {
        Respond(true);
    }

    /// <summary>
    /// Triggered from Unity UI
    /// </summary>
    public void OnNoPressed()
    {
        Respond(false);
    }

    public void OnCancelPressed()
    {
        Cancel();
    }

    /// <summary>
    /// Closes first, then calls back; a null callback only closes.
    /// </summary>
    void Respond(bool yes)
    {
        PopUpController.Instance.closePopup();
        if (_onResponse != null) _onResponse(yes);
    }

    void Cancel()
    {
        PopUpController.Instance.closePopup();
        if (_onCancel != null) _onCancel();
    }
}
