/*
 * Shows the current player's avatar in a texture widget. Start subscribes to own-avatar changes
 * and requests the avatar by player name, showing a waiting indicator until the download callback
 * arrives. Each callback replaces the widget's material with a fresh one built from the widget's
 * shader, destroys the previous one and assigns the downloaded texture. OnDestroy removes the
 * subscription.
 */
using UnityEngine;
using AstroLords.Player;
using AstroLords.Services;

public class CurrentPlayerAvatarView : MonoBehaviour
{
    [SerializeField]
    private UITexture _avatarTexture;
    [SerializeField]
    private WaitingArrowWithBlackout _waiting;

    private Material _createdMaterial;

    //—— Unity Methods ———————————————
    private void Start()
    {
        if (null == _avatarTexture)
        {
            _avatarTexture = GetComponent<UITexture>();
        }
        RegisterAvatarUpdate();
        SetAvatar();
    }

    private void Update()
    {
    }

    //—— Private Methods ———————————————
    private void RegisterAvatarUpdate()
    {
        // The event is static, so OnDestroy must remove this handler or the event would keep
        // calling a destroyed view.
        PlayerShortInfoManager.OnOwnAvatarChanged += SetAvatar;
    }

    private void SetAvatar()
    {
        if(_waiting != null)
        {
            _waiting.ShowWaiting();
        }
        BaseService<AvatarDownloadService>.instance.GetAvatarTextureByName(PlayerModel.CurrPlayer.Name, OnAvatarDownloaded);
    }

    private void SetAvatar(Texture t, string _name)
    {
        BaseService<AvatarDownloadService>.instance.GetAvatarTextureByName(PlayerModel.CurrPlayer.Name, OnAvatarDownloaded);
    }

    private void OnAvatarDownloaded(Texture texture, string avatarOwnerName)
    {
        if(_waiting != null)
        {
            _waiting.Hide();
        }
        if(_avatarTexture == null)
        {
            return;
        }
        // Only the material created by the previous callback is destroyed, so repeated downloads
        // do not pile up materials.
        if (_createdMaterial != null)
        {
            Destroy(_createdMaterial);
        }
        _createdMaterial = new Material(_avatarTexture.shader);
        _avatarTexture.material = _createdMaterial;
        _avatarTexture.mainTexture = texture;
        _avatarTexture.MarkAsChanged();
        _avatarTexture.Update();
    }

    void OnDestroy()
    {
        PlayerShortInfoManager.OnOwnAvatarChanged -= SetAvatar;
    }
}
