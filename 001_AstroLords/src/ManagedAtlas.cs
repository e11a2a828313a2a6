/*
 * An interface atlas whose texture is loaded only when needed: its texture is the resource at
 * "<resource quality>/<texture path>". Without memory management the texture stays loaded and
 * follows the quality setting; with it, the texture is loaded while some widget retains the atlas
 * and unloaded once the last one releases it. The login and loading screens' atlases are loaded
 * at start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManagedAtlas
{
    private const string LoginAtlasPath = "ManagedAtlases/LoginAtlas/LoginAtlas";
    private const string LoadingAtlasPath = "ManagedAtlases/LoadingAtlas/LoadingAtlas";

    private readonly string _texturePath;
    private readonly bool _manageMemory;
    private readonly HashSet<UIWidget> _retainers = new HashSet<UIWidget>();
    private Texture _texture;
    private string _textureQuality;
    private bool _loadedOnce;

    public ManagedAtlas(UIAtlas atlas, string texturePath, bool manageMemory)
    {
        Atlas = atlas;
        _texturePath = texturePath;
        _manageMemory = manageMemory;
    }

    public UIAtlas Atlas { get; private set; }

    public bool IsTexturePreloaded
    {
        get { return _texture != null; }
    }

    public bool IsTexturePreloading { get; private set; }

    public float PreloadingProgress { get; private set; }

    /// <summary>
    /// Whether the texture has been loaded at least once, so that loading it again is quick.
    /// </summary>
    public bool IsCached
    {
        get { return _loadedOnce; }
    }

    public static void LoadLoginAtlas()
    {
        LoadAtlasTexture(LoginAtlasPath);
    }

    public static void LoadLoadingAtlas()
    {
        LoadAtlasTexture(LoadingAtlasPath);
    }

    private static void LoadAtlasTexture(string atlasPath)
    {
        UIAtlas atlas = Resources.Load(atlasPath, typeof(UIAtlas)) as UIAtlas;
        if (atlas == null)
        {
            Debug.LogError("ManagedAtlas: atlas not found by path: " + atlasPath);
            return;
        }
        new ManagedAtlas(atlas, atlasPath, false).UpdateTextureQuality();
    }

    /// <summary>
    /// Loads the texture of the current quality, unless it is loaded already.
    /// </summary>
    public void UpdateTextureQuality()
    {
        string quality = QualityResourcesController.GetCurrResourceQuality();
        if (_texture != null && _textureQuality == quality)
        {
            return;
        }
        SetTexture(Resources.Load(quality + "/" + _texturePath, typeof(Texture)) as Texture, quality);
    }

    public IEnumerator PreloadingTextureAndSettingIt()
    {
        IsTexturePreloading = true;
        PreloadingProgress = 0f;
        yield return null;
        UpdateTextureQuality();
        PreloadingProgress = 1f;
        IsTexturePreloading = false;
    }

    public void UnloadTexture()
    {
        SetTexture(null, null);
    }

    public void Retain(UIWidget caller)
    {
        if (_retainers.Add(caller) && _retainers.Count == 1)
        {
            UpdateTextureQuality();
        }
    }

    public void Release(UIWidget caller)
    {
        if (_retainers.Remove(caller) && _retainers.Count == 0 && _manageMemory)
        {
            UnloadTexture();
        }
    }

    private void SetTexture(Texture texture, string quality)
    {
        if (texture == null && quality != null)
        {
            Debug.LogError("ManagedAtlas: texture not found by path: " + quality + "/" + _texturePath);
        }
        _texture = texture;
        _textureQuality = quality;
        _loadedOnce |= texture != null;
        if (Atlas != null && Atlas.spriteMaterial != null)
        {
            Atlas.spriteMaterial.mainTexture = texture;
        }
    }
}
