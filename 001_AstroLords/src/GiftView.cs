/*
 * Shows a received gift's sender, name, text and icon, both as a list entry and in an info popup
 * that clicking the entry opens. The icon is fetched only while the object is active in the
 * hierarchy. OnEnable repeats the fetch for the stored gift, so an entry that was filled while
 * inactive still gets its picture.
 */
using UnityEngine;

public class GiftView : MonoBehaviour
{
    [SerializeField]
    private UITexture _ico;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _author;
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private WaitingArrowWithBlackout _icoWaiting;

    private ProfileGift _gift;

    public void Show(ProfileGift gift)
    {
        _gift = gift;
        _author.text = gift.senderUserName;
        _icoWaiting.ShowWaiting();
        if (_name != null)
        {
            _name.text = gift.Name;
        }

        if (_text != null)
        {
            _text.text = gift.text;
        }

        // Skipping the download while inactive leaves the icon to OnEnable.
        if (gameObject.activeInHierarchy)
        {
            PicturesDownloadManager.GetPicture(gift.PicURL, _ico, (success) =>
            {
                // On a failed download the waiting arrow stays visible.
                if (success)
                {
                    _icoWaiting.Hide();
                }
            });
        }
    }

    /// <summary>
    /// Does nothing until Show has stored a gift.
    /// </summary>
    private void OnEnable()
    {
        if (_gift != null)
        {
            PicturesDownloadManager.GetPicture(_gift.PicURL, _ico, (success) =>
            {
                if (success)
                {
                    _icoWaiting.Hide();
                }
            });
        }
    }

    private void OnClick()
    {
        // Opens a separate popup instance for the same gift.
        ShowPopup(_gift);
    }

    public static void ShowPopup(ProfileGift gift)
    {
        var view = PopUpController.Instance.showPopUp("Profile/ProfileGiftInfoPopUp").GetComponent<GiftView>();
        view.Show(gift);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
