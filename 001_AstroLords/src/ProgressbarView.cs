/*
 * Shows a progress bar with a "progress/max" label and either an entity icon or a title; Init
 * activates and fills it, and Disable hides it.
 */
using System;
using UnityEngine;

public class ProgressbarView : MonoBehaviour
{
    [SerializeField]
    private UISlider _progressbar;
    [SerializeField]
    private UILabel _progressLabel;
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UISprite _ico;

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Init(int progress, int maxProgress, EntityType entity, string title)
    {
        gameObject.SetActive(true);
        // For example, progress 3 of 4 gives a slider value of 0.75 and the label "3/4".
        _progressbar.sliderValue = (float)progress / (float)maxProgress;
        _progressLabel.text = string.Format("{0}/{1}", progress, maxProgress);
        if (entity != EntityType.None)
        {
            _ico.gameObject.SetActive(true);
            AtlasManager.SetEntityIcon(_ico, entity);
            _titleLabel.gameObject.SetActive(false);
        }
        else
        {
            _ico.gameObject.SetActive(false);
            _titleLabel.gameObject.SetActive(true);
            // A null or empty title falls back to the localized default progress title.
            if (!String.IsNullOrEmpty(title))
                _titleLabel.text = title;
            else
                _titleLabel.text = AstroLordsLocalization.getValue("MISSIONS_PROGRESS_TITLE");
        }
    }
}
