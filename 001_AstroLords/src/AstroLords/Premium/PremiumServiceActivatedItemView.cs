/*
 * Shows one premium service the player already has. Init binds the service, subscribes to it as an
 * observer, fills the title, description and icon, and sets up the auto-prolong checkbox and the
 * action button. Every notification from the service re-runs UpdateView, while Unity's per-frame
 * Update redraws the countdown. Destroy must be called to unsubscribe from the service. The
 * checkbox callback asks the server to flip auto-prolongation. The button either confirms buying
 * another copy or opens the management popup.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Observers;
using AstroLords.Tutorial;
using UnityEngine;

namespace AstroLords.Premium
{
    public class PremiumServiceActivatedItemView : MonoBehaviour, IObserver
    {
        protected PremiumService _service;
        
        [SerializeField]
        protected UILabel _title;
        
        [SerializeField]
        protected UILabel _description;
        
        [SerializeField]
        protected UISprite _pic;
        
        [SerializeField]
        private UILabel _timer;
        
        /// <summary>
        /// Last shown remaining time, rounded down to whole seconds, so that unchanged values skip
        /// the label write.
        /// </summary>
        private long _prevRemainingTicks;

        /// <summary>
        /// While true, OnAutoEnlongationChanged ignores calls. It starts true and is first cleared
        /// at the end of Init, and UpdateEnlongation raises it around its own write to the
        /// checkbox. Callbacks arriving before Init completes, or during that write, therefore send
        /// no request.
        /// </summary>
        private bool _programaticalChangesEnabled = true;

        [SerializeField]
        protected CheckboxWith3States _autoEnlongationCheckbox;

        [SerializeField]
        private string _buyMoreKey;

        [SerializeField]
        private string _manageKey;

        [SerializeField]
        private string _buyMoreQuestionKey;

        [SerializeField]
        private UILabel _actionButtonLabel;

        [SerializeField]
        protected GameObject _manageButtonParent;

        public virtual void Init(PremiumService service)
        {
            _service = service;
            _service.AddObserver(this);
            InitContent();
            UpdateView();
            this._programaticalChangesEnabled = false;

            // The tutorial hook on the button, if the component exists, is keyed by the service
            // name.
            var tutorial = _manageButtonParent.GetComponent<TutorialControl>();
            if (tutorial != null)
            {
                tutorial.Name = service.Name;
            }
        }

        public virtual void Destroy()
        {
            if (_service != null)
            {
                _service.RemoveObserver(this);
            }
        }
        
        public virtual void UpdateView()
        {
            UpdateEnlongation();
            UpdateManage();
        }
    
        public void UpdateData(IObservable data)
        {
            this.UpdateView();
        }

        private void Update()
        {
            this.UpdateTimer();
        }

        private void InitContent()
        {
            InitDescription();
            UpdateManage();
        }

        protected virtual void InitDescription()
        {
            _description.text = _service.Config.GetLocalizedDescription();
            _title.text = _service.Config.GetLocalizedTitle();
            _pic.spriteName = _service.Config.GetLocalizedIcon();
        }

        protected virtual void UpdateTimer()
        {
            var durableService = _service as DurablePremiumService;
            if (durableService == null)
            {
                _timer.gameObject.SetActive(false);
                return;
            }
            // Both times are in milliseconds, as the multiplication by 10000 below turns them into
            // TimeSpan ticks. Subtracting the remainder drops the partial second, so 90061500
            // becomes 90061000.
            long remainingTicks = durableService.EndTime - AppGlobalVariables.ServerTick;
            remainingTicks = remainingTicks - remainingTicks % 1000;
            if (this._prevRemainingTicks == remainingTicks)
            {
                // Avoid changing UILabel.text each frame.
                return;
            }
            var timeSpan = new TimeSpan(remainingTicks * 10000);
            // Days use four digits: 90061000 ms is 1 day, 1 h, 1 min and 1 s, and shows as
            // 0001:01:01:01.
            _timer.text = string.Format("{0}:{1}:{2}:{3}", timeSpan.Days.ToString("0000"), timeSpan.Hours.ToString("00"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
            this._prevRemainingTicks = remainingTicks;
            // The label width can change with the text, so an enclosing UITable, if any, is laid
            // out again.
            var parent = this._timer.transform.parent.GetComponent<UITable>();
            if (parent != null)
            {
                parent.Reposition();
            }
        }

        public virtual void OnAutoEnlongationChanged()
        {
            if (this._programaticalChangesEnabled)
            {
                return;
            }
            var durableService = _service as DurablePremiumService;            
            // The requested value is the inverse of the model's IsAutoProlong, not read from the
            // checkbox, and the model changes only after the server confirms. The cast assumes a
            // durable service; UpdateEnlongation hides the checkbox for any other kind.
            PremiumServicesController.Instance.ChangeAutoProlongState(durableService.Id, !durableService.IsAutoProlong);
        }

        protected virtual void UpdateEnlongation()
        {
            var durableService = _service as DurablePremiumService;
            if (durableService == null)
            {
                _autoEnlongationCheckbox.gameObject.SetActive(false);
                return;
            }
            this._programaticalChangesEnabled = true;
            if (!this._autoEnlongationCheckbox.gameObject.activeSelf)
            {
                this._autoEnlongationCheckbox.gameObject.SetActive(true);
            }
            this._autoEnlongationCheckbox.Checked = (this._service as DurablePremiumService).IsAutoProlong;
            this._programaticalChangesEnabled = false;
        }

        public virtual void OnManageClicked()
        {
            // A service that can be held more than once buys another copy at the flat Config.Price
            // in deuterium after confirmation. A single-copy service opens the management popup
            // instead.
            if (_service.Config.MaxQuantity > 1)
            {
                SpendingConfirmationPopup.Show(OnBuyMoreConfirmed, AstroLordsLocalization.getValue(_buyMoreQuestionKey), _service.Config.Price, CurrencyType.DEUTERIUM);
                return;
            }
            ManagePremiumServicePopup.ShowForExistingService(null, _service);
        }

        private void UpdateManage()
        {
            if (_service == null)
            {//before we receive service information from server
                _manageButtonParent.SetActive(true);
                return;
            }

            if (_service.Config.Durable)
            {
                _manageButtonParent.SetActive(true);
                _actionButtonLabel.text = AstroLordsLocalization.getValue(_manageKey);
            }
            else
            {
                int count = Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetServices(_service.Name).Count;
                // Non-durable services offer buy-more only while under the cap. With MaxQuantity
                // 3, two held copies show the button and three hide it.
                if (count < _service.Config.MaxQuantity)
                {
                    _manageButtonParent.SetActive(true);
                    _actionButtonLabel.text = AstroLordsLocalization.getValue(_buyMoreKey);
                }
                else
                {
                    _manageButtonParent.SetActive(false);
                }
            }
        }

        private void OnBuyMoreConfirmed(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }
            // The -1 arguments tell Activate to leave out base, lord, spies and pilots. Activate
            // rechecks deuterium and may show an alert and send nothing.
            PremiumServicesController.Instance.Activate(_service.Name, null, -1L, -1L, -1, -1, false, null);
        }
    }
}
