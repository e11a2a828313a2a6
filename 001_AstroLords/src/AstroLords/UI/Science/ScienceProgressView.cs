/*
 * Drives a science progress slider from the currently studied science, once per frame.
 * GetShownProgress returns the studied science's LearningProgress, or -1 when the ScienceService,
 * its storage or a studied science is missing. Update hides the slider for any value at or below 0
 * or at or above 1, so a missing science, one not yet started and one already finished all hide
 * it.
 */
using UnityEngine;
using AstroLords.Services;
using AstroLords.Domain;

namespace AstroLords.UI.Science
{
    public class ScienceProgressView : MonoBehaviour
    {
        [SerializeField]
        private UISlider _scienceProgress;

        private void Update()
        {
            float prog = GetShownProgress();
            if (prog <= 0f || 1f <= prog)
            {
                _scienceProgress.gameObject.SetActive(false);
            }
            else
            {
                if (!_scienceProgress.gameObject.activeSelf)
                    _scienceProgress.gameObject.SetActive(true);

                _scienceProgress.sliderValue = prog;
            }
        }

        private float GetShownProgress()
        {
            if (!AppFacade.IsExistService<ScienceService>())
                return -1;

            ScienceStorageInfo storage = ScienceService.instance.Storage;
            if (storage == null)
                return -1;

            ScienceInfo shownScience = storage.studiedScience;
            if (shownScience == null)
                return -1;

            return (float)shownScience.LearningProgress;
        }
    }
}
