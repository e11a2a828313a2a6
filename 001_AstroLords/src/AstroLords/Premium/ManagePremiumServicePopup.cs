/*
 * Shows and drives the popup for one service the player already has. ShowForExistingService opens
 * the prefab by name and then calls Init, which keeps the service for the buttons. The prolong and
 * suspend buttons only forward to PremiumServicesController and leave the popup open, so only the
 * close button closes it.
 */
using UnityEngine;

namespace AstroLords.Premium
{
    /// <summary>
    /// The popup that manages a service the player has: prolong it by its auto-prolong interval,
    /// or suspend and resume it.
    /// </summary>
    public class ManagePremiumServicePopup : MonoBehaviour
    {
        private const string PopUpName = "Premium/ManagePremiumServicePopup";

        [SerializeField]
        private UILabel _title;

        [SerializeField]
        private UILabel _message;

        private PremiumService _service;

        public static void ShowForExistingService(string message, PremiumService service)
        {
            var popup = PopUpController.Instance.showPopUp(PopUpName).GetComponent<ManagePremiumServicePopup>();
            popup.Init(message, service);
        }

        public void Init(string message, PremiumService service)
        {
            _service = service;
            // The title is set only when the service's name has a config; otherwise the label
            // keeps whatever text it had.
            if (_title != null && service.Config != null)
            {
                _title.text = service.Config.GetLocalizedTitle();
            }
            if (_message != null)
            {
                _message.text = message ?? string.Empty;
            }
        }

        public void OnProlongPressed()
        {
            if (_service == null || _service.Config == null)
            {
                return;
            }
            // The interval is the config's auto-prolong interval, an empty string when the config
            // names none, and it is passed on unchanged.
            PremiumServicesController.Instance.Prolong(_service.Id, _service.Config.AutoProlongIntervalName);
        }

        public void OnSuspendPressed()
        {
            var durable = _service as DurablePremiumService;
            // A service that is not durable has no suspension, so the press does nothing for it.
            if (durable != null)
            {
                PremiumServicesController.Instance.ChangeSuspendState(durable.Id, !durable.IsSuspended, null);
            }
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }
    }
}
