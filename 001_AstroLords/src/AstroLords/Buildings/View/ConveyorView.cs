/*
 * Shows one process slot: what it makes, its progress and the time left, refreshed every frame.
 */
using AstroLords.Base;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class ConveyorView : MonoBehaviour
    {
        [SerializeField] private UILabel _titleLabel;
        [SerializeField] private UILabel _timeLeftLabel;
        [SerializeField] private UISlider _progress;
        [SerializeField] private GameObject _pausedMark;

        private IReadonlyConveyorModel _conveyor;
        private bool _showProduct;

        /// <summary>
        /// Draws at once. Update then redraws every frame, because the model's time left and
        /// progress change over time.
        /// </summary>
        public void Init(IReadonlyConveyorModel conveyor, bool showProduct)
        {
            _conveyor = conveyor;
            _showProduct = showProduct;
            UpdateView();
        }

        private void Update()
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // Before Init there is no model, so Update does nothing.
            if (_conveyor == null)
            {
                return;
            }
            // The title label and paused mark are optional and null-checked. The time label and
            // slider are used without a check.
            if (_titleLabel != null)
            {
                // With showProduct, the title is the countable title with the ordered count, such
                // as "Title x3"; otherwise it is the building title of the result type.
                _titleLabel.text = _showProduct
                    ? string.Format("{0} x{1}", AstroLordsLocalization.GetCountableTitle(_conveyor.ResultType), _conveyor.OrderedCount)
                    : AstroLordsLocalization.GetBuildingTitle(_conveyor.ResultType);
            }
            _timeLeftLabel.text = _conveyor.TimeLeft;
            _progress.sliderValue = _conveyor.Progress;
            if (_pausedMark != null)
            {
                _pausedMark.SetActive(_conveyor.IsPaused);
            }
        }
    }
}
