/*
 * Displays one gift configuration, either as an entry in a gift list or inside the send popup
 * where the player adds a message and sends it. Show fills whichever optional labels are assigned
 * and starts the icon download. The stored config, receiver and click callback are read later by
 * the button handlers. ShowSendPopup opens the send variant with a receiver and no click callback.
 */
using System;
using UnityEngine;


public class GiftConfigView : MonoBehaviour
{
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _receiverLabel;
    [SerializeField]
    private UILabel _deuterium;
    [SerializeField]
    private UILabel _duration;
    [SerializeField]
    private UITexture _ico;
    [SerializeField]
    private WaitingArrowWithBlackout _icoWaiting;
    [SerializeField]
    private UIInput _messageInput;

    /// <summary>
    /// Set by Show and read by the button handlers, so those handlers assume Show has already run.
    /// </summary>
    private ProfileConfigGiftInfo _config;
    private Action<ProfileConfigGiftInfo> _onClick;
    private string _receiver;

    private void Show(ProfileConfigGiftInfo config, string receiver, Action<ProfileConfigGiftInfo> onClick)
    {
        _onClick = onClick;
        _config = config;
        _receiver = receiver;

        _title.text = config.LocalizedTitle;
        _icoWaiting.ShowWaiting();

        if (_receiverLabel != null)
        {
            _receiverLabel.text = receiver;
        }

        if (_deuterium != null)
        {
            _deuterium.text = config.deuterium.ToString();
        }

        if (_duration != null)
        {
            // config.duration is converted from minutes to milliseconds; for example 90 becomes 90
            // * 60 * 1000 = 5,400,000.
            _duration.text = ((long)(config.duration * 60f * 1000f)).ToDayHourMinutesSecondsString(3);
        }

        // The waiting arrow is hidden whether or not the download succeeds.
        PicturesDownloadManager.GetPicture(config.PicURL, _ico, (success) => _icoWaiting.Hide());
    }

    public void Show(ProfileConfigGiftInfo config, Action<ProfileConfigGiftInfo> onClick)
    {
        // List entries have no receiver, so the receiver label is set to an empty string.
        Show(config, string.Empty, onClick);
    }

    public void OnClick()
    {
        if (_onClick != null)
        {
            _onClick(_config);
        }
    }

    public void OnSendGiftPressed()
    {
        // Sends the gift to the receiver passed to ShowSendPopup, together with the typed message
        // and the config's deuterium amount, then closes the popup without waiting for the reply.
        ProfileController.Instance.SendUserGift(_receiver, _config.type, _config.category, _messageInput.text, _config.deuterium);
        PopUpController.Instance.closePopup();
    }

    public void OnBackPressed()
    {
        PopUpController.Instance.closePopup();
        ChooseGiftView.Show();
    }

    public static void ShowSendPopup(ProfileConfigGiftInfo config, string receiver)
    {
        var view = PopUpController.Instance.showPopUp("Profile/ProfileGiftSendPopUp").GetComponent<GiftConfigView>();
        // No click callback is passed, so OnClick does nothing in this popup.
        view.Show(config, receiver, null);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnSmilesPressed()
    {
        ElementSelectionPopup.ShowSmiles(OnSmileSelected);
    }

    private void OnSmileSelected(string selectedSmile)
    {
        if (string.IsNullOrEmpty(selectedSmile))
            return;

        // Smiles are appended at the end of the message, not at the cursor.
        _messageInput.text += selectedSmile;
    }
}
