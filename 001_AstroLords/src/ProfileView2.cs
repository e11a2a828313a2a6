/*
 * Drives the profile popup for the player named in static ShownPlayer, reading that player's data
 * from ProfileController2's cache through ShownProfileData and ShownPersonalData. While enabled it
 * observes the profile model and the clans model, listens for diplomacy changes, and redraws
 * everything in UpdateView on any notification. UpdateView sets the avatar, then stops until both
 * the profile data and the Lords list exist. After that it fills the own or other-player sections,
 * the union label, the statistics, the captains, the clan block, the achievements and the gifts.
 * Update pages the achievement and gift lists each frame, and the button handlers open other
 * popups or run union and contact requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords;
using AstroLords.Clans;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Domain.InternalMail;
using AstroLords.Domain.Profile;
using AstroLords.InternalMail;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Rating;

public class ProfileView2 : MonoBehaviour, IObserver
{
    /// <summary>
    /// Static, so the static data properties can read it without an instance; every instance shows
    /// the same player.
    /// </summary>
    public static string ShownPlayer;

    [SerializeField]
    AvatarView _avatarName;

    [SerializeField]
    UILabel _overallRating;
    [SerializeField]
    UILabel _basesConquered;
    [SerializeField]
    UILabel _aliensDestroyed;
    [SerializeField]
    UILabel _arenaWins;
    [SerializeField]
    UILabel _baseDefenses;
    [SerializeField]
    UILabel _captures;

    [SerializeField]
    UIGrid _captainsParent;
    [SerializeField]
    CaptainView _captainPrefab;
    
    [SerializeField]
    GameObject _ownPlayerProfileParent;
    [SerializeField]
    GameObject _otherPlayerProfileParent;

    [SerializeField]
    UILabel _unionButtonLabel;

    /// <summary>
    /// Reused views sized by AdjustViewsCount to the number of lords.
    /// </summary>
    private readonly List<CaptainView> _shownCaps = new List<CaptainView>();
    private readonly List<AchievementView> _shownAchievements = new List<AchievementView>(); 
    /// <summary>
    /// Keeps the model subscribed in OnEnable, so OnDisable removes the observer from that same
    /// instance even if the controller's model has changed since.
    /// </summary>
    private ProfileModel _observerModel;
    
    // clan
    [SerializeField]
    UILabel _clanName;
    [SerializeField]
    UILabel _clanNameOnButton;
    [SerializeField]
    UILabel _clanInvitesCount;

    [SerializeField]
    GameObject _clanCreateParent;
    [SerializeField]
    GameObject _clanInvitesParent;
    [SerializeField]
    GameObject _clanInfoParent;
    [SerializeField]
    GameObject _otherPlayerClanParent;

    // achievements
    [SerializeField]
    UIDraggablePanel _achievementsDraggablePanel;
    [SerializeField]
    UIGrid _achievementsGrid;
    [SerializeField]
    AchievementView _achievementPrefab;
    /// <summary>
    /// Page size passed to the endless-scroll helpers for achievements.
    /// </summary>
    [SerializeField]
    int AchievementsPageSize = 5;
    [SerializeField]
    UISprite _startAchievementScrollHlp;
    [SerializeField]
    UISprite _endAchievementScrollHlp;
    /// <summary>
    /// Current scroll offset, passed by ref to the scroll helpers and reset to 0 on every full
    /// redraw.
    /// </summary>
    int _currAchievementOffset;

    // gifts
    [SerializeField]
    UIDraggablePanel _giftsDraggablePanel;
    [SerializeField]
    UIGrid _giftsGrid;
    [SerializeField]
    GiftView _giftPrefab;
    readonly List<GiftView> _shownGifts = new List<GiftView>();
    [SerializeField]
    int GiftsPageSize = 5;
    [SerializeField]
    UISprite _startGiftScrollHlp;
    [SerializeField]
    UISprite _endGiftScrollHlp;
    int _currGiftOffset;

    [SerializeField]
    WaitingArrowWithBlackout _contactsUnionWaiting;

    /// <summary>
    /// Every observed source triggers a full redraw; the argument is not used.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        UpdateView();
    }
    
    private void OnEnable()
    {
        _observerModel = ProfileController.Instance.Model;
        _observerModel.AddObserver(this);
        ClansModel.Instance.AddObserver(this);

        // Unsubscribed in OnDisable, so a hidden view does not redraw on diplomacy changes.
        DiplomacyService.OnDiplomacyChange += UpdateView;
    }

    private void OnDisable()
    {
        ClansModel.Instance.RemoveObserver(this);
        _observerModel.RemoveObserver(this);

        DiplomacyService.OnDiplomacyChange -= UpdateView;
    }
    
    private void UpdateView()
    {
        // The avatar is set before the guard below, so the name can show while the profile data is
        // still loading.
        if (_avatarName != null && ShownPersonalData != null)
        {
            _avatarName.SetUser(ShownPersonalData.name);
        }
            
        if (ShownProfileData == null || ProfileController.Instance.Model.Lords == null) return;
        
        if (_ownPlayerProfileParent != null)
        {
            _ownPlayerProfileParent.SetActive(ProfileController.Instance.IsOwnProfile);
        }
        if (_otherPlayerProfileParent != null)
        {
            _otherPlayerProfileParent.SetActive(!ProfileController.Instance.IsOwnProfile);
        }
        
        UpdateUnionButtonLabel();

        // Appending string.Empty turns each number into its text form.
        _overallRating.text = ShownProfileData.Statistics.playerPlace + string.Empty;
        _basesConquered.text = ShownProfileData.Statistics.enemyBaseSuccessfulAttacksNum + string.Empty;
        _aliensDestroyed.text = ShownProfileData.Statistics.destroyedAlienBasesNum + string.Empty;
        _arenaWins.text = ShownProfileData.Statistics.arenaWinsNum+string.Empty;
        _baseDefenses.text = ShownProfileData.Statistics.baseSuccessfulDefensesNum + string.Empty;
        _captures.text = ShownProfileData.Statistics.capturedAsteroidsNum + string.Empty;

        if (_captainsParent != null)
        {
            // After this call _shownCaps holds at least Lords.Count views, which the loop below
            // indexes.
            AppUtils.AdjustViewsCount(_shownCaps, _captainsParent.gameObject, _captainPrefab, ProfileController.Instance.Model.Lords.Count, true);

            for (int i = 0; i < ProfileController.Instance.Model.Lords.Count; i++)
            {
                _shownCaps[i].SetIsInProfile();
                _shownCaps[i].SetObservedCaptain(ProfileController.Instance.Model.Lords[i]);
            }

            _captainsParent.RepositionAfterSmallDelay();
        }

        UpdateClan();

        UpdateAchievements();
        UpdateGifts();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    private void Update()
    {
        UpdateAchievementsScroll();
        UpdateGiftScroll();
    }

    private void UpdateUnionButtonLabel()
    {
        // The label shows "add to contacts" for a stranger with no union. It shows the
        // outgoing-offer title while an offer is pending. Otherwise it shows the text for the
        // current union status.
        if (_unionButtonLabel != null)
        {
            if (!ShownProfileData.IsInContacts && ShownProfileData.UnionStatus == UnionStatus.NONE)
            {
                _unionButtonLabel.text = AstroLordsLocalization.getFormat("IMAIL_ADD_CONTACTS_WINDOW", ShownProfileData.UnionStatus);
            }
            else if (DiplomacyService.instance.HasUnionOfferTo(ShownProfileData.PlayerName))
            {
                _unionButtonLabel.text = AstroLordsLocalization.getValue("DIPLOMACY_OUTCOMING_UNION_TITLE");
            }
            else
            {
                _unionButtonLabel.text = AstroLordsLocalization.getFormat("PROFILE_UNION_STATUS_{0}", ShownProfileData.UnionStatus);
            }
        }
    }

    private void UpdateClan()
    {
        // All four clan blocks are hidden first, so only the branch taken below decides which one
        // shows.
        _clanCreateParent.SetActive(false);
        _clanInvitesParent.SetActive(false);
        _clanInfoParent.SetActive(false);
        _otherPlayerClanParent.SetActive(false);

        // For the own profile the blocks are checked in order: clan info if in a clan, else the
        // invite count if there are incoming invites, else the create button. Another player's
        // profile always shows its clan name or the localized "no clan" text.
        if (ProfileController.Instance.IsOwnProfile)
        {
            if (!string.IsNullOrEmpty(ShownProfileData.Statistics.clanName))
            {
                _clanInfoParent.SetActive(true);
                _clanNameOnButton.text = ShownProfileData.Statistics.clanName;
                _clanInvitesParent.SetActive(false);
            }
            else if (ClansModel.Instance.InvitesIncoming.Count > 0)
            {
                _clanInvitesCount.text = ClansModel.Instance.InvitesIncoming.Count.ToString();
                _clanInvitesParent.SetActive(true);
            }
            else
            {
                _clanCreateParent.SetActive(true);
            }
        }
        else
        {
            _otherPlayerClanParent.SetActive(true);

            if (!string.IsNullOrEmpty(ShownProfileData.Statistics.clanName))
            {
                _clanName.text = ShownProfileData.Statistics.clanName;
            }
            else
            {
                _clanName.text = AstroLordsLocalization.getValue("PROFILE_NO_CLAN");
            }
        }
    }
    
    public void OnClanInfoPressed()
    {
        // Each clan handler stops here when the clan feature reports itself under development.
        if (ClanController.ShowErrorIfUnderDevelopment)
        {
            return;
        }

        ClanView.Show(ClansModel.Instance.GetClan(ShownProfileData.Statistics.clanName));
    }

    public static ProfileData ShownProfileData
    {
        get { return ProfileController2.GetProfileData(ShownPlayer); }
    }

    public static PersonalData ShownPersonalData
    {
        get { return ProfileController2.GetPersonalData(ShownPlayer); }
    }

    public void OnClanCreatePressed()
    {
        if (ClanController.ShowErrorIfUnderDevelopment)
        {
            return;
        }

        CreateClanView.Show();
    }

    public void OnClanInvitesPressed()
    {
        if (ClanController.ShowErrorIfUnderDevelopment)
        {
            return;
        }

        ClanInvitationsView.Show();
    }

    private void UpdateAchievements()
    {
        if (_achievementsGrid == null)
        {
            return;
        }

        // The prefab is hidden so the template object itself does not appear in the grid.
        _achievementPrefab.gameObject.SetActive(false);
        // Resetting the offset makes every redraw start the achievement list from its first page.
        _currAchievementOffset = 0;

        AppUtils.UpdateEndlessScrollItems(ShownProfileData.Awards, _shownAchievements, (model, view) => view.Show(model),
                _achievementPrefab, _achievementsDraggablePanel, _achievementsGrid, ref _currAchievementOffset,
                AchievementsPageSize, forceScrollToZero: false,
                startHlp: _startAchievementScrollHlp, endHlp: _endAchievementScrollHlp);
    }

    private void UpdateAchievementsScroll()
    {
        // Runs every frame, even before data arrives, so it skips until the profile is cached and
        // the panel is active in the hierarchy.
        if (ShownProfileData == null || _achievementsDraggablePanel == null || !_achievementsDraggablePanel.gameObject.activeInHierarchy)
        {
            return;
        }

        AppUtils.UpdateEndlessScroll(ShownProfileData.Awards, _shownAchievements, (model, view) => view.Show(model),
                _achievementPrefab, _achievementsDraggablePanel, _achievementsGrid, ref _currAchievementOffset,
                AchievementsPageSize, forceScrollToZero: false);
    }

    private void UpdateGifts()
    {
        if (_giftsGrid == null)
        {
            return;
        }

        _giftPrefab.gameObject.SetActive(false);
        // Resetting the offset makes every redraw start the gift list from its first page.
        _currGiftOffset = 0;

        AppUtils.UpdateEndlessScrollItems(ShownProfileData.Gifts, _shownGifts, (model, view) => view.Show(model),
                _giftPrefab, _giftsDraggablePanel, _giftsGrid, ref _currGiftOffset, GiftsPageSize, forceScrollToZero: false,
                startHlp: _startGiftScrollHlp, endHlp: _endGiftScrollHlp);
    }

    private void UpdateGiftScroll()
    {
        // Same per-frame guard as for achievements: no data or a hidden panel means no paging.
        if (ShownProfileData == null || _giftsDraggablePanel == null || !_giftsDraggablePanel.gameObject.activeInHierarchy)
        {
            return;
        }

        AppUtils.UpdateEndlessScroll(ShownProfileData.Gifts, _shownGifts, (model, view) => view.Show(model),
                _giftPrefab, _giftsDraggablePanel, _giftsGrid, ref _currGiftOffset, GiftsPageSize, forceScrollToZero: false);
    }

    public void OnInventoryClick()
    {
        InventoryPopup.Show();
    }

    public void OnChangeAvatarPanelClick()
    {
        AccountSettingsView2.Show(AccountSettingsView2.Tabs.Avatar);
    }

    public void OnSendMessageClick()
    {
        MailPopupView.ShowMessageTo(ShownProfileData.PlayerName);
    }

    public void OnStartChatClick()
    {
        // The popup closes before the private chat is created and opened.
        PopUpController.Instance.closePopup();
        ChatController.CreatePrivateChat(ShownProfileData.PlayerName);
        ChatDraggingBehaviour.OpenChat();

    }

    public void OnOfferUnionClick()
    {
        if (ShownProfileData == null)
        {
            return;
        }

        // There are four cases. A union is broken. A contact with no pending offer gets a union
        // offer. A contact with a pending offer gets nothing. A non-contact is added to contacts.
        // Each request shows the waiting overlay, then hides it and refreshes the label in its
        // callback whether or not it succeeded.
        if (ShownProfileData.UnionStatus == UnionStatus.UNION)
        {
            _contactsUnionWaiting.ShowWaiting();
            DiplomacyService.instance.UnionBreak(ShownPlayer, success =>
                {
                    _contactsUnionWaiting.Hide();
                    if (success) PopUpController.Instance.showLocalizedMessage("UNION_IS_BREAK");
                    UpdateUnionButtonLabel();
                });
        }
        else if (ShownProfileData.IsInContacts)
        {
            // If player is in contacts
            if (!DiplomacyService.instance.HasUnionOfferTo(ShownProfileData.PlayerName))
            {
                _contactsUnionWaiting.ShowWaiting();
                DiplomacyService.instance.UnionCreateOffer(ShownPlayer, success =>
                    {
                        _contactsUnionWaiting.Hide();
                        if (success) PopUpController.Instance.showLocalizedMessage("PROFILE_UNION_SEND");
                        UpdateUnionButtonLabel();
                    });
            }
        }
        else
        {
            _contactsUnionWaiting.ShowWaiting();
            MailController.AddToContacts(ShownPlayer, success =>
                {
                    _contactsUnionWaiting.Hide();
                    UpdateUnionButtonLabel();
                });
        }
    }

    public void OnSendGiftClick()
    {
        ChooseGiftView.Show();
    }

    public void OnBattleRepliesClick()
    {
        // Opens the replay popup by its resource path.
        PopUpController.Instance.showPopUp("Profile/ProfileBattlesReplayPopUp");
    }

    public void OnAccountSettingsClick()
    {
        AccountSettingsView2.Show();
    }

    public void OnRatingClick()
    {
        RatingView.Show(ShownProfileData.PlayerName);
    }
}
