/*
 * Shows one incoming clan invitation row with accept and reject buttons. Each button shows its own
 * waiting arrow, sends the request through ClanController, and hides the arrow when the response
 * arrives. A successful accept closes every popup and shows an alert. A successful reject switches
 * the row to its "decision made" state. A failure only hides the arrow.
 */
using AstroLords.Commands;
using UnityEngine;

namespace AstroLords.Clans
{
    public class ClanInvitationView : MonoBehaviour
    {
        #region Serialized Private Fields

        [SerializeField]
        private UILabel _clanName;
        [SerializeField]
        private WaitingArrowWithBlackout _acceptWaiting;
        [SerializeField]
        private WaitingArrowWithBlackout _rejectWaiting;
        [SerializeField]
        private GameObject _decisionMadeParent;
        [SerializeField]
        private GameObject _desizionWaitingParent;
        #endregion

        #region Public Methods

        public void Show(string clanName)
        {
            // An invite still in the incoming list has not been answered yet, so the buttons stay
            // visible; once it is gone the row shows the decided state.
            bool decisionNotMade = ClansModel.Instance.InvitesIncoming.Contains(clanName);
            _decisionMadeParent.SetActive(!decisionNotMade);
            _desizionWaitingParent.SetActive(decisionNotMade);

            _acceptWaiting.Hide();
            _rejectWaiting.Hide();
            _clanName.text = clanName;
        }

        #endregion


        public void OnAcceptPressed()
        {
            _acceptWaiting.ShowWaiting();
            // Reads the clan name from the label that Show filled, so Show must run before the
            // buttons are used.
            ClanController.SendInviteAccept(_clanName.text, OnInviteAcceptResponse);
        }

        private void OnInviteAcceptResponse(bool success)
        {
            _acceptWaiting.Hide();
            if (success)
            {
                PopUpController.Instance.closeAllPopups();
                PopUpController.Instance.showAlertWithMessageKey("CLAN_INVITE_ACCEPTED");
            }
        }

        public void OnRejectPressed()
        {
            _rejectWaiting.ShowWaiting();
            ClanController.SendInviteReject(_clanName.text, OnInviteRejectResponse);
        }

        private void OnInviteRejectResponse(bool success)
        {
            _rejectWaiting.Hide();
            if (success)
            {
                // Switches the panels locally instead of waiting for the model.
                _decisionMadeParent.SetActive(true);
                _desizionWaitingParent.SetActive(false);
            }
        }
    }
}
