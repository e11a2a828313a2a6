/*
 * Downloads player and alien avatar textures and caches them under the upper-cased name. Callers
 * pass a callback that is queued per name in _registeredActions. _currentDownloadedNames marks
 * names already being fetched, so repeat requests only queue their callback. Name-only requests
 * are batched: names gather in a static list, and after one second a server command resolves them
 * to contact ids, which DownloadAvatars fetches. DownloadPng stores the texture, or a no-avatar
 * texture on error, then runs and drops that name's callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Commands;
using AstroLords.Configs;
using UnityEngine;
using AstroLords.Services;
using AstroLords.Domain.Hangar;
using AstroLords.Player;
using AstroLords.Domain.Base;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain;

public class AvatarDownloadService : BaseService<AvatarDownloadService>
{
    /// <summary>
    /// Static list of names waiting for the batched lookup. It is flushed by
    /// WaitSecondBeforeGetUserAvatar.
    /// </summary>
    private static ArrayList _namesArray = new ArrayList();
    
    Dictionary<string, Texture> _textureMap;
    Dictionary<string, List<Action<Texture, string>>> _registeredActions;
    HashSet<string> _currentDownloadedNames;

    public override void Init()
    {
        base.Init();

        _textureMap = new Dictionary<string, Texture>();
        _registeredActions = new Dictionary<string, List<Action<Texture, string>>>();
        _currentDownloadedNames = new HashSet<string>();
    }

    public override void Dealloc()
    {
        this._textureMap.Clear();
        this._textureMap = null;
        this._registeredActions.Clear();
        this._registeredActions = null;
        this._currentDownloadedNames.Clear();
        this._currentDownloadedNames = null;
        base.Dealloc();
    }

    private void GetPlayerAvatarTextureByName(string name, Action<Texture, string> onDownloadComplete)
    {
        if (string.IsNullOrEmpty(name))
            return;
        
        // All keys are upper-case, so lookups are case-insensitive. Example: "Nova" and "NOVA"
        // share one cache entry and one download.
        name = name.ToUpper();
        if (this._textureMap.ContainsKey(name))
        {
            onDownloadComplete(this._textureMap[name], name);
            return;
        }

        // The callback is queued before the in-flight check, so a caller that arrives during a
        // download is still notified when it completes.
        this.RegisterAction(name, onDownloadComplete);

        if (this._currentDownloadedNames.Contains(name))
            return;

        if (!_namesArray.Contains(name))
        {
            _namesArray.Add(name);
        }

        // One coroutine starts per new name. The first to finish sends every name gathered so far,
        // and the later ones find the list empty and do nothing.
        this.StartCoroutine(WaitSecondBeforeGetUserAvatar());

        this._currentDownloadedNames.Add(name);
    }

    private IEnumerator WaitSecondBeforeGetUserAvatar()
    {        
        yield return new WaitForSeconds(1f);

        if (_namesArray.Count != 0)
        {
            // A copy is sent because the shared list is cleared right after.
            this.GetUserAvatarUidByName(new ArrayList(_namesArray));
            _namesArray.Clear();
        }
    }

    public void ClearPlayerAvatarTextureByGuid(string name)
    {
        // Removing the cache entry makes the next request download the avatar again.
        name = name.ToUpper();
        if (this._textureMap.ContainsKey(name))
        {
            this._textureMap.Remove(name);
        }
    }

    public void GetPlayerAvatarTextureByGuid(string name, string guid, Action<Texture, string> onDownloadComplete)
    {
        if (string.IsNullOrEmpty(name))
            return;
        
        name = name.ToUpper();
        if (this._textureMap.ContainsKey(name))
        {
            onDownloadComplete(this._textureMap[name], name);
            return;
        }

        this.RegisterAction(name, onDownloadComplete);

        if (this._currentDownloadedNames.Contains(name))
            return;

        // Unlike the by-name path, this goes straight to the URL built from the given guid, with
        // no batching or server lookup.
        this._currentDownloadedNames.Add(name);
        this.DownloadAvatar(name, guid);
    }

    public void GetPlayerAvatarTextureByGuidWhenDownloadFromClient(string name, string guid, Action<Texture, string> onDownloadComplete)
    {
        if (string.IsNullOrEmpty(name))
            return;

        name = name.ToUpper();
        // The cache is skipped, so a cached avatar is downloaded again unless a download for that
        // name is already running. DownloadPng then replaces the old entry.
        this.RegisterAction(name, onDownloadComplete);

        if (this._currentDownloadedNames.Contains(name))
            return;

        this._currentDownloadedNames.Add(name);
        this.DownloadAvatar(name, guid);
    }

    public void GetAvatarTextureByName(string name, Action<Texture, string> onDownloadComplete)
    {
        // An empty name, or any name containing "Alien", gets the shared alien avatar from the
        // profile config.
        if (string.IsNullOrEmpty(name) == false
            && name.Contains("Alien") == false)
        {
            instance.GetPlayerAvatarTextureByName(name, onDownloadComplete);
        }
        else
        {
            instance.GetAlienAvatarTexture(onDownloadComplete);
        }
    }

    public void GetAlienAvatarTexture(Action<Texture, string> onDownloadComplete)
    {
        // Without a profile config, the method returns and the callback never runs.
        if (!ConfigController.Instance.ConfigExists<ProfileConfig>())
        {
            return;
        }

        string alienName = ConfigController.Instance.getConfig<ProfileConfig>().AlienAvatar;
        // The lower-cased name goes into the URL, and the upper-cased form is the cache key. This
        // method does not check _currentDownloadedNames.
        alienName = alienName.ToLower();
        string alienKey = alienName.ToUpper();
        if (this._textureMap.ContainsKey(alienKey))
        {
            onDownloadComplete(this._textureMap[alienKey], alienKey);
            return;
        }

        this.RegisterAction(alienKey, onDownloadComplete);
        this.DownloadAvatar(alienKey, alienName);
    }

    public void DownloadAvatars(List<string> contacts)
    {
        foreach (string name in contacts)
        {
            // Already-cached contacts fire their queued callbacks at once. The others download
            // using the name as both key and uid.
            if (this._textureMap.ContainsKey(name))
            {
                this.FireDownloadedActionByUserName(name);
            }
            else
            {
                this.DownloadAvatar(name, name);
            }
            
        }
    }

    private void RegisterAction(string name, Action<Texture, string> onDownloadComplete)
    {
        if (!this._registeredActions.ContainsKey(name))
        {
            this._registeredActions.Add(name, new List<Action<Texture, string>>());
        }

        this._registeredActions[name].Add(onDownloadComplete);
    }

    private void DownloadAvatar(string name, string uid)
    {
        // The avatar URL is the configured download address followed directly by the uid.
        string url = ConfigController.Instance.getConfig<ProfileConfig>().downloadurl + uid + string.Empty;

        WWW www = new WWW(url);
        this.StartCoroutine(DownloadPng(www, name));
    }

    private IEnumerator DownloadPng(WWW www, string name)
    {
        yield return www;

        name = name.ToUpper();
        // An existing entry is removed first because Dictionary.Add throws on a duplicate key.
        if (this._textureMap.ContainsKey(name))
        {
            this._textureMap.Remove(name);
        }

        if (string.IsNullOrEmpty(www.error))
        {
            this._textureMap.Add(name, www.texture);
        }
        else
        {
            Debug.Log(string.Format("Avatar downloading failed, error = {0}, url={1}", www.error, www.url));      
            // A failed download still caches a texture, so callers get the no-avatar image and
            // later requests for that name do not retry.
            this._textureMap.Add(name, PlayerShortInfoManager.NoAvatarTexture);
        }

        www.Dispose();

        this.FireDownloadedActionByUserName(name);
    }

    private void FireDownloadedActionByUserName(string name)
    {
        name = name.ToUpper();
        if (this._registeredActions.Count == 0
            || this._registeredActions.ContainsKey(name) == false)
        {
            return;
        }

        // Clears the in-flight mark so a later request can start a new download after a cache
        // clear.
        if (this._currentDownloadedNames.Contains(name))
        {
            this._currentDownloadedNames.Remove(name);
        }

        foreach (Action<Texture, string> act in this._registeredActions[name])
        {
            if (act != null)
            {
                act(this._textureMap[name],name);
            }
        }

        // Callbacks run once, and the list is then dropped, so each registration is notified for
        // one completed download only.
        this._registeredActions.Remove(name);
    }

    #region Service call
    
    private void GetUserAvatarUidByName(ArrayList namesArray)
    {
        this.GetOtheUserAvatars(namesArray);
    }

    private void GetOtheUserAvatars(ArrayList userNames)
    {
        Command.Execute(new GetOtheruserAvatarCommand(userNames)).AddResponder(new Responder<GetOtheruserAvatarCommandResponse>(this.OnGetOtherUserAvatarsResponse));
    }

    private void OnGetOtherUserAvatarsResponse(GetOtheruserAvatarCommandResponse response)
    {
        this.DownloadAvatars(response.Contacts);
    }
    #endregion
}
