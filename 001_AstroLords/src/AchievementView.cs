/*
 * Fills whichever award widgets are assigned: icon sprite, downloaded picture, localized name and
 * description. It also remembers the award, so a click on the list entry opens the info popup,
 * whose own AchievementView is filled the same way. OnClosePressed closes the top popup through
 * PopUpController.
 */
using AstroLords.Quests;
using UnityEngine;

/// <summary>
/// An award in the profile's list, and the popup that tells about it.
/// </summary>
public class AchievementView : MonoBehaviour
{
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private UITexture _picture;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _description;

    private ProfileAward _award;

    public void Show(ProfileAward award)
    {
        _award = award;
        if (_icon != null)
        {
            _icon.spriteName = award.IconName;
        }
        if (_picture != null)
        {
            PicturesDownloadManager.GetPicture(ProfileAward.GetPicURL(award.Name), _picture, null);
        }
        if (_name != null)
        {
            _name.text = award.LocalizedName;
        }
        if (_description != null)
        {
            _description.text = award.Description;
        }
    }

    public static void ShowPopup(ProfileAward award)
    {
        // The popup prefab must carry an AchievementView; otherwise GetComponent returns null and
        // the next line throws.
        AchievementView view = PopUpController.Instance.showPopUp("Profile/ProfileAwardInfoPopUp").GetComponent<AchievementView>();
        view.Show(award);
    }

    private void OnClick()
    {
        // Until Show has run there is no award, so a click does nothing.
        if (_award != null)
        {
            ShowPopup(_award);
        }
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
