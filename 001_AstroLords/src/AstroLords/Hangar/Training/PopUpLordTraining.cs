/*
 * Popup for choosing how many training intervals to buy for a lord. Show opens the prefab, sets
 * the lord id and calls UpdateData, which builds the captain view, fills the icon and level, sets
 * up the slider and then lets UpdateInterval work out price, duration and experience from the
 * slider. Training asks for spending confirmation first; on confirm the popup closes and the
 * request is sent, and a successful start opens the in-progress popup.
 */
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Hangar.Training
{
    public class PopUpLordTraining : PopupNoParameters
    {
        private long _lordId;

        [SerializeField]
        private CaptainView _capPrefab;

        [SerializeField]
        private GameObject _capViewParent;

        private CaptainView _capView;

        [SerializeField]
        private UISprite _lordIcon;

        [SerializeField]
        private UILabel _lordLevel;

        [SerializeField]
        private UILabel _targetHP;

        [SerializeField]
        private UISlider _intervalSlider;

        [SerializeField]
        private UILabel _targetDuration;

        [SerializeField]
        private UILabel _price;

        [SerializeField]
        private string _trainingConfirmationQuestionKey;

        public static void Show(long lordId)
        {
            var popup = PopUpController.Instance.showPopUp("Hangar/GeneralTrainingPopup").GetComponent<PopUpLordTraining>();
            // The id has to be set before UpdateData, because _lord looks the lord up through it.
            popup._lordId = lordId;
            popup.UpdateData();
        }

        /// <summary>
        /// Read again from the shown player on every access; nothing is cached between reads.
        /// </summary>
        private LordInfo _lord {
            get { return BaseView2.ShownPlayer.GetGeneralById(_lordId); }
        }

        public void UpdateData()
        {
            if (_capView == null)
            {
                // Built only on the first UpdateData; later calls reuse the view and only rebind
                // the captain.
                _capView = NGUITools.AddChild(_capViewParent, _capPrefab.gameObject, true).GetComponent<CaptainView>();
                _capView.gameObject.SetActive(true);
                _capView.HideOwner();
            }
            _capView.SetObservedCaptain(_lord);

            if (_lordIcon != null)
            {
                _lordIcon.spriteName = AtlasManager.GetLordIcon(_lord.type);
            }

            if (_lordLevel != null)
            {
                _lordLevel.text = _lord.level.ToString();
            }

            _intervalSlider.numberOfSteps = ConfigLordExperience.Training.IntervalsMaxCount;
            // The start position is 6 divided by the step count, so with 12 steps the slider value
            // is 0.5.
            _intervalSlider.sliderValue = 6f / _intervalSlider.numberOfSteps;

            UpdateInterval ();
        }

        private void UpdateInterval()
        {
            // Price, duration and experience all use this same count. For example, 3 intervals at
            // 50 per interval show a price of 150.
            int intervalsCount = _intervalSlider.IntValue();

            _price.text = (ConfigLordExperience.Training.PricePerInterval * intervalsCount).ToString();

            long time = ConfigLordExperience.Training.interval * intervalsCount;
            _targetDuration.text = time.ToDayHourMinutesString();
            _targetHP.text = "+" + ConfigLordExperience.Training.GetTrainingExp(_lord.level, intervalsCount);
        }

        private void Close()
        {
            PopUpController.Instance.closePopup();
        }

        private void OnTrainingStarted(bool started)
        {
            if (!started)
            {
                return;
            }
            PopUpTrainingLordInProgress.Show(_lord.Id);
        }

        #region Actions

        public void OnSliderChangedFromGUI()
        {
            UpdateInterval();
        }

        /// <summary>
        /// These buttons only move the slider. The labels are refreshed through
        /// OnSliderChangedFromGUI.
        /// </summary>
        public void OnAddIntervalPressed()
        {
            _intervalSlider.SetIntValue(_intervalSlider.IntValue() + 1);
        }

        public void OnDeductIntervalPressed()
        {
            _intervalSlider.SetIntValue(_intervalSlider.IntValue() - 1);
        }


        public void OnClosePressed()
        {
            Close();
        }

        public void OnTrainPressed()
        {
            // Uses the same price formula as UpdateInterval, so the confirmed amount matches the
            // label.
            int intervalsCount = _intervalSlider.IntValue();

            SpendingConfirmationPopup.Show(
                OnTrainConfirmed,
                AstroLordsLocalization.getValue(_trainingConfirmationQuestionKey),
                ConfigLordExperience.Training.PricePerInterval * intervalsCount,
                CurrencyType.DEUTERIUM
                );
        }

        public void OnTrainConfirmed(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }

            Close();
            // The interval count is read from the slider again here, after the popup has been
            // closed.
            GeneralTrainingController.Instance.SendHangarTraining(_lord, _intervalSlider.IntValue(), OnTrainingStarted);
        }
        #endregion
    }
}
