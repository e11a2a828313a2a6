/*
 * The part of the building popup for a building that can be paused: its state and what it holds
 * while it works, and the button that pauses or resumes it.
 */
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Watches the building and redraws whenever the building notifies.
    /// </summary>
    public class SwitchableBuildingView : MonoBehaviour, IObserver
    {
        [SerializeField] private UILabel _stateLabel;
        [SerializeField] private UILabel _workersLabel;
        [SerializeField] private UILabel _energyLabel;
        [SerializeField] private GameObject _pauseButton;
        [SerializeField] private GameObject _resumeButton;

        /// <summary>
        /// The building currently observed; null before the first Init.
        /// </summary>
        private IReadonlySwitchableBuildingModel _building;

        /// <summary>
        /// Unsubscribes from the previous building before subscribing to the new one, so a re-used
        /// view never keeps watching two buildings. Passing null only unsubscribes and leaves the
        /// labels unchanged.
        /// </summary>
        public void Init(IReadonlySwitchableBuildingModel building)
        {
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
            _building = building;
            if (_building != null)
            {
                _building.AddObserver(this);
            }
            UpdateView();
        }

        /// <summary>
        /// Every notification redraws the whole view; the data argument is not used.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            if (_building == null)
            {
                return;
            }
            // Auto pause takes precedence: a building that is both auto- and manually paused shows
            // BUILDING_AUTO_PAUSED.
            string state = _building.AutoPaused ? "BUILDING_AUTO_PAUSED" : _building.ManualPaused ? "BUILDING_PAUSED" : "BUILDING_WORKING";
            _stateLabel.text = AstroLordsLocalization.getValue(state);
            _workersLabel.text = _building.WorkersConsumptionWhenNotPaused.ToString();
            _energyLabel.text = _building.EnergyConsumptionWhenNotPaused.ToString();
            // The buttons appear only when the shown base has FullControl; then exactly one of
            // pause or resume is visible, depending on ManualPaused.
            bool canControl = BaseView2.ShownBase != null && BaseView2.ShownBase.FullControl;
            _pauseButton.SetActive(canControl && !_building.ManualPaused);
            _resumeButton.SetActive(canControl && _building.ManualPaused);
        }

        public void OnPausePressed()
        {
            SendPauseResume(false);
        }

        public void OnResumePressed()
        {
            SendPauseResume(true);
        }

        /// <summary>
        /// Only sends the request and changes no local state; the labels change once the observed
        /// building notifies.
        /// </summary>
        private void SendPauseResume(bool work)
        {
            if (_building != null)
            {
                ManualPausingController.SendPauseResumeBuilding(_building.BaseId, _building.Id, _building.PlayerId, work);
            }
        }

        /// <summary>
        /// Unsubscribes so the building doesn't keep notifying a destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
        }
    }
}
