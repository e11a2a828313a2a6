/*
 * MonoBehaviour that shows a ConfigurableSprite model as either an atlas sprite or a downloaded
 * texture, with an optional frame stretched around whichever widget is visible. Show stores the
 * model and uses the atlas when there is no URL, or when memory is low and this view may not
 * download; otherwise it starts a download. The download callback checks that the model's URL
 * still matches, so a late result for a replaced or cleared model leaves the view alone. Clear
 * hides everything and drops the model.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Script gets model and shows it
/// </summary>
public class ConfigurableSpriteView : MonoBehaviour
{
    [SerializeField]
    private UISprite _sprite;
    [SerializeField]
    private UITexture _texture;
    [SerializeField]
    private WaitingArrowWithBlackout _textureDownloadingWaiting;
    [SerializeField]
    private UISprite _maxSizeBackground;
    [SerializeField]
    private UIStretch _frame;
    /// <summary>
    /// Lets this view download even while QualityResourcesController reports low memory.
    /// </summary>
    [SerializeField]
    private bool _canDownloadAtLowMemory;

    ConfigurableSprite _model;

    public void Show(string url, string spriteName, string atlasName)
    {
        Show(new ConfigurableSprite(spriteName, atlasName, url));
    }

    public void Show(ConfigurableSprite model)
    {
        _model = model;
        if (_model == null)
        {
            Clear();
            return;
        }

        // && binds tighter than ||, so this reads: no URL, or low memory with downloads not
        // allowed.
        if (string.IsNullOrEmpty(_model.URL) || QualityResourcesController.LowOnMemory && !_canDownloadAtLowMemory)
        {
            // On mobile UI the sprite keeps its current atlas; otherwise it gets the named atlas
            // or "MainGUIAtlas" when none is named.
            if (!AppGlobalVariables.MobileUI) 
                _sprite.atlas = !string.IsNullOrEmpty(_model.AtlasName) ? AtlasManager.GetAtlasByName(_model.AtlasName) : AtlasManager.GetAtlasByName("MainGUIAtlas");
            if (!string.IsNullOrEmpty(_model.SpriteName)) _sprite.spriteName = _model.SpriteName;
            if (_maxSizeBackground != null)
            {
                // The background's local scale gives the width and height limits for the sprite.
                AppUtils.AdjustSpriteToMaxSize(_sprite, _maxSizeBackground.transform.localScale.x, _maxSizeBackground.transform.localScale.y);
            }
            _sprite.gameObject.SetActive(true);
            if (_texture != null) _texture.gameObject.SetActive(false);
            if (_frame != null)
            {
                _frame.gameObject.SetActive(true);
                _frame.widgetContainer = _sprite;
            }
        }
        else
        {
            if (_sprite != null) _sprite.gameObject.SetActive(false);
            if (_frame != null) _frame.gameObject.SetActive(false);
            if (_textureDownloadingWaiting != null) _textureDownloadingWaiting.ShowWaiting();
            // The URL is captured so the callback compares the URL of this request, not whatever
            // the model holds later.
            string url = _model.URL;
            PicturesDownloadManager.GetPicture(_model.URL, _texture, (success) =>
                                                                     OnPicDownloaded(_textureDownloadingWaiting, url)
                                                                     );
        }
    }

    private void OnPicDownloaded(WaitingArrowWithBlackout textureDownloadingWaiting, string downloadedURL)
    {
        // Example: Show(A) starts a download, then Show(B) runs before it finishes; A's callback
        // sees B's URL, returns, and B's state stays on screen.
        if (_model == null || downloadedURL != _model.URL)
            return;

        // The texture is made visible here regardless of the download's success flag.
        _texture.gameObject.SetActive(true);
        if (_frame != null)
        {
            _frame.gameObject.SetActive(true);
            _frame.widgetContainer = _texture;
        }
        if (textureDownloadingWaiting != null) textureDownloadingWaiting.Hide();
    }

    public void Clear()
    {
        _model = null;

        _sprite.gameObject.SetActive(false);
        _texture.gameObject.SetActive(false);
        if (_frame != null)
            _frame.gameObject.SetActive(false);
        // Hides the whole waiting object rather than calling its Hide.
        if (_textureDownloadingWaiting != null)
            _textureDownloadingWaiting.gameObject.SetActive(false);
    }
}
