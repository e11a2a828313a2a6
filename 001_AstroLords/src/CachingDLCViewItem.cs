/*
 * Sets a sprite's fill amount to show one scene's caching progress.
 */
using UnityEngine;

public class CachingDLCViewItem : MonoBehaviour
{
    [SerializeField] private UISprite _progressbar;

    public void UpdateProgress(float progress)
    {
        _progressbar.fillAmount = progress;
    }
}
