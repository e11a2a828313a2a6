/*
 * Shows a player's avatar, name, faction and clan in one widget. SetUser clears the view, starts a
 * waiting indicator and asks PlayerShortInfoManager for the avatar texture. When that download
 * reports back, faction and clan come from a second request and are shown only if the widget still
 * displays the same user. SetOverridenUsernameSprite is a separate fixed mode that shows a sprite
 * instead of a downloaded avatar and turns off profile opening on click. While enabled, the view
 * listens for the current player's avatar changing and reloads when it shows that player.
 */
using AstroLords.Clans;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Fractions;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Tutorial;
using UnityEngine;

public class AvatarView : MonoBehaviour
{
    [SerializeField]
    private UITexture _avatarTexture;

    [SerializeField]
    private UISprite _avatarSprite;

    [SerializeField]
    private UILabel _usernameLabel;

    [SerializeField]
    private FractionConfigView _fractionView;

    [SerializeField]
    private ClanView _clanView;

    [SerializeField]
    private WaitingArrowWithBlackout _waiting;

    /// <summary>
    /// Name of the user now displayed; pending callbacks compare against it to drop stale results.
    /// </summary>
    private string _username;

    /// <summary>
    /// True only after SetOverridenUsernameSprite; any SetUser call clears it, and while it is set
    /// OnClick does nothing.
    /// </summary>
    private bool _customUsernameAndAvatar;

    [SerializeField]
    private bool _closePopupOnClick;

    void Awake()
    {
        // Falls back to a UITexture on this same object when none was assigned in the inspector.
        if (_avatarTexture == null)
        {
            _avatarTexture = GetComponent<UITexture>();
        }
    }

    private void OnEnable()
    {
        PlayerShortInfoManager.OnOwnAvatarChanged += UpdateIfOwnAwatar;
        // Refreshes at once as well, because avatar changes raised while disabled were not
        // received after OnDisable unsubscribed.
        UpdateIfOwnAwatar();
    }

    private void OnDisable()
    {
        PlayerShortInfoManager.OnOwnAvatarChanged -= UpdateIfOwnAwatar;
    }

    private void UpdateIfOwnAwatar()
    {
        // Reacts only when this view shows the current player; force=true makes SetUser reload
        // even though the name is unchanged.
        if (_username != PlayerModel.CurrPlayerName)
        {
            return;
        }
        SetUser(_username, string.Empty, true);
    }

    public string Username
    {
        get
        {
            return _username;
        }
        private set
        {
            if (_username == value)
            {
                return;
            }
            _username = value;
        }
    }

    public void SetUser(string name)
    {
        SetUser(name, string.Empty);
    }

    public void SetOverridenUsernameSprite(string name, string spriteName)
    {
        // Custom mode: OnClick will ignore this view, and no avatar download or faction/clan
        // lookup is started.
        _customUsernameAndAvatar = true;

        Username = name;

        _avatarTexture.mainTexture = null;

        if (_fractionView != null)
        {
            _fractionView.gameObject.SetActive(false);
        }

        if (_clanView != null)
        {
            _clanView.gameObject.SetActive(false);
        }

        if (_waiting != null)
        {
            _waiting.Hide();
        }

        if (_usernameLabel != null)
        {
            _usernameLabel.text = _username;
        }

        // The texture is hidden and the sprite shown in its place, the reverse of SetUser.
        _avatarTexture.gameObject.SetActive(false);
        if (_avatarSprite != null)
        {
            _avatarSprite.gameObject.SetActive(true);
            _avatarSprite.spriteName = spriteName;
        }
    }

    public void SetUser(string name, string avatarID)
    {
        SetUser(name, avatarID, false);
    }

    public void SetUser(string name, string avatarID, bool force)
    {
        // Cleared before the early return, so even a repeated call with the same name leaves
        // custom mode.
        _customUsernameAndAvatar = false;

        // Without force, an unchanged name skips the reload: calling SetUser("A") twice downloads
        // only once.
        if (_username == name && !force)
        {
            return;
        }

        Username = name;

        _avatarTexture.mainTexture = null;

        if (_fractionView != null)
        {
            _fractionView.gameObject.SetActive(false);
        }

        if (_clanView != null)
        {
            _clanView.gameObject.SetActive(false);
        }

        // Hide before ShowWaiting restarts the indicator if an earlier load was still showing it.
        if (_waiting != null)
        {
            _waiting.Hide();
            _waiting.ShowWaiting();
        }

        _avatarTexture.gameObject.SetActive(true);
        if (_avatarSprite != null)
        {
            _avatarSprite.gameObject.SetActive(false);
        }

        // The name is captured in the lambda so the callback can tell whether the view has since
        // switched to another user.
        PlayerShortInfoManager.GetAvatar(_username, _avatarTexture, success => onUserAvatarDownloaded(success, name));

        if (_usernameLabel != null)
        {
            // Alien base names get the alien base title as a prefix; other player types show the
            // bare name.
            if (DiplomacyService.GetPlayerTypeFromName(_username) == PlayerType.ALIEN)
            {
                _usernameLabel.text = DiplomacyService.AlienBaseTitle + " " + _username;
            }
            else
            {
                _usernameLabel.text = _username;
            }
        }
    }

    private void onUserAvatarDownloaded(bool success, string avatarOwnerName)
    {
        // Unity's overloaded == reports a destroyed component as null, so a download that finishes
        // after the widget is destroyed is ignored.
        if (this == null || gameObject == null)
        {
            return;
        }

        // Drops stale responses: if SetUser("A") is followed by SetUser("B") before A's avatar
        // arrives, A's callback stops here.
        if (avatarOwnerName != _username)
        {
            return;
        }

        if (_waiting != null)
        {
            _waiting.Hide();
        }

        // Player details are requested only when there is a faction or clan view to fill.
        if (_fractionView != null || _clanView != null)
        {
            PlayerShortInfoManager.Get(
                avatarOwnerName,
                player =>
                {
                    // The destroyed and stale-user checks are repeated because this second request
                    // completes even later.
                    if (this == null || gameObject == null || player == null || _username != player.Name)
                    {
                        return;
                    }
                    if (_fractionView != null)
                    {
                        // An empty faction hides the faction view instead of showing it blank; the
                        // clan block below follows the same rule.
                        if (player != null && !string.IsNullOrEmpty(player.Fraction))
                        {
                            _fractionView.gameObject.SetActive(true);
                            _fractionView.Show(player.Fraction);
                        }
                        else
                        {
                            _fractionView.gameObject.SetActive(false);
                        }
                    }

                    if (_clanView != null)
                    {
                        if (player != null && !string.IsNullOrEmpty(player.Clan))
                        {
                            _clanView.gameObject.SetActive(true);
                            _clanView.Init(player.Clan);
                        }
                        else
                        {
                            _clanView.gameObject.SetActive(false);
                        }
                    }
                });
        }
    }

    public void OnClick()
    {
        // Custom mode turns clicking off.
        if (_customUsernameAndAvatar)
        {
            return;
        }

        // Can close the current popup before opening the displayed user's profile.
        if (_closePopupOnClick)
        {
            PopUpController.Instance.closePopup();
        }
        OpenProfileButton.TryOpenProfile(_username);
    }
}
