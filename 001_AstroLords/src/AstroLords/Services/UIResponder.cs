/*
 * Base responder for UI-triggered commands. Results are cast to T and routed to the overridable
 * onCommandResult. Unless a custom fault handler is given, faults hide the waiting popup and, for
 * errors allowed to be shown, raise a localized alert.
 */
using AstroLords.Commands;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Services
{
    public class UIResponder<T> : Responder where T : Command
    {
        public UIResponder() : base(null)
        {
            _resultHandler = onResult;
            _faultHandler = onFault;
        }

        /// <summary>
        /// With a custom fault handler, onFault is not wired. The given handler is passed to the
        /// base instead.
        /// </summary>
        public UIResponder(ResponderFaultHandler faultHandler) : base(null, faultHandler)
        {
            _resultHandler = onResult;
        }
        
        private void onResult(Response response)
        {
            onCommandResult((T)response.command);
        }

        protected virtual void onCommandResult(T command)
        {

        }

        /// <summary>
        /// Each early return suppresses the alert: war-slot overlimit errors are handled elsewhere,
        /// an expired subscription shows nothing, and errors that ServerErrorMessagePopup does not
        /// allow for this server command are dropped. The waiting popup is hidden in every case.
        /// </summary>
        protected virtual void onFault(ServiceException exception)
        {
            WaitingTimerPopup.Hide();

            if(DiplomacyController.handleWarSlotOverlimitException(exception))
            {
                return;
            }

            if(exception.ToString() == AppGlobalConstants.ErrorCodes.SubscriptionExpired)
            {
                return;
            }

            bool reportException = ServerErrorMessagePopup.ServerExceptionIsAllowed(exception.commandException.data.GetServerCommand(), exception.ToString());
            if(!reportException)
            {
                return;
            }

            // The error text is used as the localization key. The alert waits until popups are
            // ready.
            GameController.Instance.WaitForPopupsInitedAndCall(() =>
                                                               {
                PopUpController.Instance.showAlertWithMessageKey(exception.ToString());
            });

            
        }
    }
}
