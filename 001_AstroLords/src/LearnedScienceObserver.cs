/*
 * Fills a progress slider and a "spent / needed" label for a science. Sciences that are not
 * activated show a full bar with the needed points.
 */
using AstroLords.Domain;
using UnityEngine;

public class LearnedScienceObserver : BaseDataTypeObserverBehaviour<ScienceInfo>
{
    [SerializeField] private UISlider _sldProgress;
    [SerializeField] private UILabel _lblProgress;

    protected override void DataHasChanged(string key, ScienceInfo data)
    {
        base.DataHasChanged(key, data);
        if (data == null)
        {
            return;
        }

        // Spent points are capped at the level's requirement. Example: requirement 200, spent 250,
        // so the label reads "200 / 200" and the slider is 1.
        double maxPoints = data.currentLevelConfig.skillPoints;
        double value = MathHlp.Min(maxPoints, data.spentResearchPoints);
        double val = MathHlp.Clamp(value/maxPoints, 0, 1);

        if (!data.isActivated)
        {
            // The needed points come from showedCurrentLevelConfig when it exists, else from
            // currentLevelConfig.
            maxPoints = data.showedCurrentLevelConfig != null ? data.showedCurrentLevelConfig.skillPoints : data.currentLevelConfig.skillPoints;
            maxPoints = MathHlp.Floor(maxPoints);
            value = maxPoints;
            val = 1;
        }

        _lblProgress.text = string.Empty;
        _lblProgress.text = string.Format("{0:N0} / {1:N0}", MathHlp.Floor(value), maxPoints);
        _sldProgress.sliderValue = (float)val;
    }
}
