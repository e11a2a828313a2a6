/*
 * Shows a lord's training in progress and lets the player cancel it. Show registers the popup as
 * an observer of the lord's training, then calls UpdateData. Later training notifications call
 * UpdateData again, and OnDisable removes the observer. UpdateData refreshes level, progress,
 * target experience and price, and closes the popup once training is finished. Update recomputes
 * the remaining time and progress bar every frame from the server tick.
 */
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Hangar.Training
{
    public class PopUpTrainingLordInProgress : PopupNoParameters, IObserver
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
        private UISlider _lordLevelProgress;

        [SerializeField]
        private UILabel _targetHP;

        [SerializeField]
        private UILabel _remainingTime;

        [SerializeField]
        private UILabel _price;

        [SerializeField]
        private UISlider _progressbar;

        [SerializeField]
        private string cancelTrainingQuestionKey;

        private int _prevSecondsLeft;

        public static void Show(long lordId)
        {
            var popup = PopUpController.Instance.showPopUp("Hangar/GeneralTrainingInProgressPopup").GetComponent<PopUpTrainingLordInProgress>();
            popup._lordId = lordId;
            // The popup registers before the first UpdateData so it receives later changes;
            // OnDisable undoes the registration.
            popup._lord.Training.AddObserver(popup);
            popup.UpdateData(null);
        }

        private LordInfo _lord
        {
            get { return BaseView2.ShownPlayer.GetGeneralById(_lordId); }
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _lord.Training.RemoveObserver(this);
        }

        /// <summary>
        /// The argument is not read. Show passes null, and all values come from _lord.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            if (_capView == null)
            {
                _capView = NGUITools.AddChild(_capViewParent, _capPrefab.gameObject, true).GetComponent<CaptainView>();
                _capView.gameObject.SetActive(true);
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

            if (_lordLevelProgress != null)
            {
                _lordLevelProgress.sliderValue = _lord.LevelupProgress;
            }

            _targetHP.text = "+" + _lord.Training.GetTargetExp();
            if (_price != null)
            {
                _price.text = (_lord.Training.IntervalsCount * ConfigLordExperience.Training.PricePerInterval).ToString();
            }

            // Closing from here lets a finished notification dismiss the popup without any input.
            if (_lord.Training.IsFinished)
            {
                Close();
            }
        }

        private void Update()
        {
            _remainingTime.text = LocalizedTimeLeft;
            // Progress is elapsed time divided by total time (interval count times interval
            // length). For example, 2 intervals of 3,600,000 with 1,800,000 elapsed give 0.25. The
            // float cast makes this a fractional division.
            _progressbar.sliderValue = (float)(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick - _lord.Training.StartTime) / (_lord.Training.IntervalsCount * ConfigLordExperience.Training.interval);
        }

        public string LocalizedTimeLeft
        {
            get
            {
                // Remaining time is end time minus the server tick, divided by 1000 and rounded to
                // whole seconds, then scaled back. For example, 90,400 becomes 90 and then 90,000,
                // so no fractional seconds are shown.
                int secondsLeft = Mathf.RoundToInt((_lord.Training.IntervalsCount * ConfigLordExperience.Training.interval + _lord.Training.StartTime - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick) / 1000f);

                return (secondsLeft * 1000L).ToDayHourMinutesSecondsString(3);
            }
        }

        private void Close()
        {
            PopUpController.Instance.closePopup();
        }

        private void OnTrainingCancelled(bool cencelled)
        {
            if (!cencelled)
            {
                return;
            }
            Close();
        }

        #region Actions

        public void OnClosePressed()
        {
            Close();
        }

        public void OnCancelTrainPressed()
        {
            // The payback value is passed as the amount shown in the confirmation popup.
            int moneyBack = _lord.Training.CancelPayback;

            SpendingConfirmationPopup.Show(
                OnCancelTrainConfirmed,
                AstroLordsLocalization.getValue(cancelTrainingQuestionKey),
                moneyBack,
                CurrencyType.DEUTERIUM
                );
        }

        public void OnCancelTrainConfirmed(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }

            Close();
            GeneralTrainingController.Instance.SendHangarCancelTraining(_lord, OnTrainingCancelled);
        }
        #endregion
    }
}
