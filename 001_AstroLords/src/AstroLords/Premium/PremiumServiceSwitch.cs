/*
 * Ties a checkbox to the first durable service of a configured name. While enabled, it observes
 * the player's premium services model, so each change there calls UpdateData and redraws the box;
 * OnDisable removes the registration. A click toggles the suspension through
 * PremiumServicesController, or opens the buy offer when there is no such service. The virtual
 * members let subclasses change how the service is found and what a click does.
 */
using Assets.Scripts.Base.Logic;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Premium
{
    /// <summary>
    /// A switch for one durable premium service: clicked, it suspends or resumes the service, or
    /// offers to buy it when the player has none. The checkbox shows whether it works.
    /// </summary>
    public class PremiumServiceSwitch : MonoBehaviour, IObserver
    {
        [SerializeField]
        protected string _serviceName;

        [SerializeField]
        private UICheckbox _enabledCheckbox;

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            // If the model is not there yet when the switch is enabled, the switch is not
            // registered and shows unchecked until it is enabled again.
            if (BaseModel.PremiumServices != null)
            {
                BaseModel.PremiumServices.AddObserver(this);
            }
            UpdateView();
        }

        protected virtual void OnDisable()
        {
            if (BaseModel.PremiumServices != null)
            {
                BaseModel.PremiumServices.RemoveObserver(this);
            }
        }

        /// <summary>The switched service; null when the player has none.</summary>
        protected virtual DurablePremiumService GetPremService()
        {
            if (BaseModel.PremiumServices == null)
            {
                return null;
            }
            // Services of the name that are not durable are skipped; when several are durable, the
            // first one the enumeration yields is used.
            foreach (PremiumService service in BaseModel.PremiumServices.GetServices(_serviceName))
            {
                var durable = service as DurablePremiumService;
                if (durable != null)
                {
                    return durable;
                }
            }
            return null;
        }

        protected virtual void ShowBuyProposition()
        {
            PremiumServicesView.ShowBuyServiceProposition(string.Empty, _serviceName);
        }

        protected virtual void OnClick()
        {
            DurablePremiumService service = GetPremService();
            if (service == null)
            {
                ShowBuyProposition();
                return;
            }
            PremiumServicesController.Instance.ChangeSuspendState(service.Id, !service.IsSuspended, null);
        }

        public void UpdateData(IObservable data)
        {
            UpdateView();
        }

        protected virtual void UpdateView()
        {
            if (_enabledCheckbox == null)
            {
                return;
            }
            DurablePremiumService service = GetPremService();
            // The box follows the suspension flag only, so an expired service that is not
            // suspended still shows checked.
            _enabledCheckbox.isChecked = service != null && !service.IsSuspended;
        }
    }
}
