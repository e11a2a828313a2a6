/*
 * Immutable description of an image that can come from an atlas sprite or a downloadable URL, with
 * Show choosing which one to display. The atlas path is used when there is no URL or the resource
 * quality index is 0; otherwise both widgets are hidden, the waiting indicator shown, and the
 * picture requested into the texture, with the indicator hidden on the callback whatever its
 * result.
 */
using UnityEngine;

/// <summary>
/// Class isn't attached directly to GameObject, but it's used by monobehavior ConfigurableSpriteView
/// </summary>
public class ConfigurableSprite
{
    public readonly string SpriteName;
    public readonly string AtlasName;
    public readonly string URL;

    public ConfigurableSprite(string spriteName, string atlasName, string url)
    {
        SpriteName = spriteName;
        AtlasName = atlasName;
        URL = url;
    }

    public void Show(UISprite sprite, UITexture texture = null, WaitingArrowWithBlackout textureDownloadingWaiting = null)
    {
        if (textureDownloadingWaiting != null) textureDownloadingWaiting.Hide();

        // Quality index 0 forces the atlas even when a URL is set.
        if (string.IsNullOrEmpty(URL) || QualityResourcesController.GetCurrResourceQualityInd() == 0)
        {
            // sprite is used here without a null check, so it is required on this path.
            sprite.gameObject.SetActive(true);
            if (!string.IsNullOrEmpty(AtlasName)) sprite.atlas = AtlasManager.GetAtlasByName(AtlasName);
            if (!string.IsNullOrEmpty(SpriteName)) sprite.spriteName = SpriteName;
            // The off-then-on toggle makes the sprite object run its disable and enable handlers
            // with the new atlas and sprite name.
            sprite.gameObject.SetActive(false);
            sprite.gameObject.SetActive(true);
            if (texture != null) texture.gameObject.SetActive(false);
        }
        else
        {
            if (sprite != null) sprite.gameObject.SetActive(false);
            if (texture != null) texture.gameObject.SetActive(false);
            if (textureDownloadingWaiting != null) textureDownloadingWaiting.ShowWaiting();
            // The success flag is ignored; the indicator is hidden either way.
            PicturesDownloadManager.GetPicture(URL, texture, (success) =>
                                                             OnPicDownloaded(textureDownloadingWaiting)
                                                             );
        }
    }

    private static void OnPicDownloaded(WaitingArrowWithBlackout textureDownloadingWaiting)
    {
        if (textureDownloadingWaiting != null) textureDownloadingWaiting.Hide();
    }
}
