/*
 * Fills the inherited paged view with either the common or the premium avatar list, remembers
 * which one is on screen, and applies the chosen avatar. SetData must run first: it stores both
 * lists, preselects the first common avatar and builds the common view. ChooseAvatar updates the
 * selection, and OnApplyClick offers a premium purchase only while the premium list is shown, then
 * closes the popup and sends the selected guid.
 */
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using AstroLords.Premium;
using UnityEngine;

public class AvatarPageBehaviour : PageBehaviour
{
    [SerializeField]private UILabel _pageCountLabel;
        
    private List<AvatarInfo> _avatarInfoCommonList;
    private List<AvatarInfo> _avatarInfoPremiumList;
    
    private AvatarInfo _info;

    private bool _premiumPageShown;
    
    public void SetData(List<AvatarInfo> avatarInfoCommon, List<AvatarInfo> avatarInfoPremium)
    {
        _avatarInfoCommonList = avatarInfoCommon;
        _avatarInfoPremiumList = avatarInfoPremium;
        // Throws if the common list is empty; otherwise its first avatar is the default selection
        // until ChooseAvatar is called.
        _info = _avatarInfoCommonList[0];
        BuildCommon();
    }

    public void BuildCommon()
    {
        ClearPages();
        checkNewPage();

        for (int i = 0; i < _avatarInfoCommonList.Count; i++)
        {
            _currentPage.AddItem(_avatarInfoCommonList[i]);
        }
        // Only the final page is checked: if it holds no items, its GameObject is destroyed and it
        // is dropped from _pages, so the count label below excludes it.
        RemoveLastEmptyPage();
        OnFirstPageClick();
        _pageCountLabel.text = _pages.Count.ToString();
        _premiumPageShown = false;
    }

    public void BuildPremium()
    {
        ClearPages();
        checkNewPage();

        for (int i = 0; i < _avatarInfoPremiumList.Count; i++)
        {
            _currentPage.AddItem(_avatarInfoPremiumList[i]);
        }
        RemoveLastEmptyPage();
        OnFirstPageClick();
        _pageCountLabel.text = _pages.Count.ToString();
        _premiumPageShown = true;
    }

    public void ChooseAvatar (AvatarInfo infoAvatar)
    {
        _info = infoAvatar;
    }

    public AvatarInfo Info
    {
        get { return _info; }
    }

    public void OnApplyClick() {
        // The check looks at which list is displayed, not at where _info came from, and asks for a
        // purchase when the service lookup returns null. A declined offer reaches
        // OnChangeAvatarConfirmed with false and changes nothing.
        if (_premiumPageShown && BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService() == null) {
            PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("PREMIUM_BUY_ACCOUNT_FOR_AVATARS"), OnChangeAvatarConfirmed);
        } else {
            OnChangeAvatarConfirmed(true);
        }
    }

    private void OnChangeAvatarConfirmed(bool confirmed)
    {
        if (!confirmed) return;

        Debug.Log("comfirmed");
        PopUpController.Instance.closePopup();
        ChangeAvatarController.SelectAvatar(_info.guid, null);
    }

    private void RemoveLastEmptyPage() {
        if (_pages.Count > 0 && _pages[_pages.Count - 1].ItemCount == 0) {
            Destroy(_pages[_pages.Count - 1].gameObject);
            _pages.RemoveAt(_pages.Count - 1);
        }
    }

}
