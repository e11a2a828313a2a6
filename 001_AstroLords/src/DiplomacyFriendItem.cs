/*
 * Shows one friend's name and avatar in the diplomacy friends list and keeps them current by
 * observing the bound FacebookFriendModel. SetFriend moves the observer registration from the old
 * model to the new one and then redraws. UpdateData sets the name and starts a coroutine that
 * downloads the avatar and puts it on a new unlit material. OnDisable drops the registration and
 * frees the avatar texture, so after re-enabling, the item must be given its friend again.
 */
using System.Collections;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Services;

public class DiplomacyFriendItem : MonoBehaviour, IObserver
{
    [SerializeField] protected UITexture _playerAvatarTexture = null;
    [SerializeField] protected UILabel _playerSocialNameLbl = null;
    [SerializeField] protected UISprite _playerSocialIcon = null;

    // Reward label
    [SerializeField]
    protected UILabel _rewardValueLbl = null;

    protected FacebookFriendModel _friend;

    public virtual void SetFriend(FacebookFriendModel friend)
    {
        // Passing the same model again does nothing, which avoids registering the observer twice.
        if (_friend != friend)
        {
            // Unattach current
            if (_friend != null)
            {
                _friend.RemoveObserver(this);
            }

            // Attach new
            _friend = friend;
            if (_friend != null)
            {
                _friend.AddObserver(this);
            }

            // Update data
            UpdateData(_friend);
        }
    }

    protected virtual void OnDisable()
    {
        if (_friend != null)
        {
            _friend.RemoveObserver(this);
            _friend = null;
        }
        Resources.UnloadAsset(_playerAvatarTexture.material.mainTexture);
        _playerAvatarTexture.material.mainTexture = null;
    }

    public virtual void UpdateData(IObservable data)
    {
        // Null, or any observable that is not a friend model, is ignored here, so subclasses can
        // send other observables through this method.
        var friend = data as FacebookFriendModel;
        if (friend != null)
        {
            _playerSocialNameLbl.text = friend.Name;
            // Get image, async
            StartCoroutine(LoadAvatarImage(friend.Picture));
        }
    }

    private IEnumerator LoadAvatarImage(string url)
    {
        // A null or empty picture URL sends no request and leaves the current avatar unchanged.
        if(string.IsNullOrEmpty(url))
            yield break;

        using (var www = new WWW(url))
        {
            yield return www;
            var texture = www.texture;

            var shader = Shader.Find("Unlit/Transparent Colored");
            // If the shader cannot be found, the downloaded texture is dropped and the avatar is
            // not updated.
            if (shader != null)
            {
                var mat = new Material(shader);
                mat.mainTexture = texture;
                _playerAvatarTexture.material = mat;
                _playerAvatarTexture.color = Color.white;
                _playerAvatarTexture.MakePixelPerfect();
            }
        }
    }
}
