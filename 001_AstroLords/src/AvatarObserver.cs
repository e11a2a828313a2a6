/*
 * Displays a player's avatar for observed data that carries a user id string. When an AvatarView
 * is assigned, the id is handed to it. Otherwise Init builds an unlit transparent UITexture, and
 * DataHasChanged requests the image from PlayerShortInfoManager while showing the no-avatar
 * texture and an optional waiting arrow. DataChanged first reads a player type from a dotted key
 * path inside the data. That type is kept in _playerType between calls and decides which id is
 * requested.
 */
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using UnityEngine;

[System.Obsolete] public sealed class AvatarObserver : BaseDataTypeObserverBehaviour<object>
{
    /// <summary>
    /// Persists between updates. DataChanged overwrites it only when the data has the key path;
    /// otherwise the previous type is kept.
    /// </summary>
    [SerializeField] private PlayerType _playerType = PlayerType.LORD;
    [SerializeField] private string _playerTypeEventName = ".playerType";
    [SerializeField] private WaitingArrowWithBlackout _avatarWaiting;
    
    private UITexture _mTexture;
    private List<string> _splittedPlayerTypeEventName;
    private Material _material;

    [SerializeField] private AvatarView _view;

    public override void Init()
    {
        // With a view assigned, neither the texture setup nor base.Init runs.
        if (_view != null) return;
        
        _mTexture = gameObject.GetComponent<UITexture>();
        if(_mTexture == null)
        {
            _mTexture = gameObject.AddComponent<UITexture>();
        }
        
        Shader shader = Shader.Find("Unlit/Transparent Colored");
        _mTexture.shader = shader;
        _material = new Material(shader);
        _mTexture.material = _material;

        // Fetched before base.Init and destroyed after it.
        Renderer renderer = gameObject.GetComponent<Renderer>();
        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
        
        base.Init();
        
        // Remove material and mesh
        if(renderer == null)
        {
            return;
        }
        
        Destroy(renderer);
        if(meshFilter == null)
        {
            return;
        }
        Destroy(meshFilter);
    }

    public override void DataChanged(string argKey, object data)
    {
        // The path is rebuilt on every call because it is reset to null below. With the default
        // ".playerType", the leading dot is removed, giving the single-key list ["playerType"].
        if (_splittedPlayerTypeEventName == null || _splittedPlayerTypeEventName.Count == 0)
        {
            if (!string.IsNullOrEmpty(_playerTypeEventName))
                _splittedPlayerTypeEventName =
                    new List<string>(StringUtils.removeFirstStringIfStart(_playerTypeEventName, ".").Split('.'));
        }

        if (data != null && _splittedPlayerTypeEventName != null &&
            ClassUtils.isExistFieldsOrPropertiesByKey(_splittedPlayerTypeEventName, data))
        {
            _playerType = ClassUtils.getValueByKeys<PlayerType>(data, _splittedPlayerTypeEventName);
        }

        _splittedPlayerTypeEventName = null;

        base.DataChanged(argKey, data);
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);

        // Only a LORD type becomes ALIEN, and only when the diplomacy service reports an alien
        // relation for the id. The cast requires data to be a string.
        _playerType = _playerType == PlayerType.LORD && DiplomacyService.instance.isAlienRelation((string) data)
            ? PlayerType.ALIEN
            : _playerType;

        string userId;
        if (_playerType == PlayerType.ALIEN)
        {
            // Alien avatars are all requested under this fixed id instead of the player's own.
            userId = "1";
        }
        else
        {
            userId = (string) data;
        }

        if (_view != null)
        {
            _view.SetUser(userId);
            return;
        }
        
        _mTexture.mainTexture = PlayerShortInfoManager.NoAvatarTexture;
        if(_avatarWaiting != null)
        {
            _avatarWaiting.ShowWaiting();
        }
        PlayerShortInfoManager.GetAvatar(userId, _mTexture, OnAvatarDownloaded);
    }

    void OnAvatarDownloaded(bool success)
    {
        if (_avatarWaiting != null)
        {
            _avatarWaiting.Hide();
        }
        
        if (isDealloced) return;
    }
    
    public override void OnDisable()
    {
        base.OnDisable();
        
        // Destroys the material created in Init.
        if (_material != null)
        {
            Destroy(_material);
            _material = null;
        }
        
        if (isDealloced || _mTexture == null) return;

        if (_mTexture != null)
        {
            _mTexture.material = null;
            _mTexture.mainTexture = null;
        }
    }
    
    public override void OnEnable()
    {
        base.OnEnable();
        // Re-applies the current data on enable. In view mode _mTexture stays null, so nothing is
        // re-requested.
        if (_mTexture == null || GetData == null) return;

        DataHasChanged(string.Empty, GetData);
    }
}
