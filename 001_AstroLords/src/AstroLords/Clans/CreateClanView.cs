/*
 * Popup for creating a clan. Pressing create shows a spending confirmation with the configured
 * creation price. Confirming shows a waiting arrow and sends the typed name through
 * ClanController. On success every popup closes and an alert confirms the new clan. On failure
 * only the arrow is hidden, so the user can edit the name and try again.
 */
using AstroLords.Commands;
using UnityEngine;

namespace AstroLords.Clans {
    public class CreateClanView : MonoBehaviour {
        #region Static Methods

        public static void Show() {
            CreateClanView clanView = PopUpController.Instance.showPopUp("Clan/ClanCreationPopup").GetComponent<CreateClanView>();
        }

        #endregion

        #region View Callbacks

        public void OnCreatePressed() {
            SpendingConfirmationPopup.Show(OnClanCreateConfirmed, AstroLordsLocalization.getValue("CLAN_CREATE_CONFIRMATION"), ClanConfig.Instance.CreationPrice);
        }

        [SerializeField]
        private UIInput _name;
        [SerializeField]
        private WaitingArrowWithBlackout _waiting;
        private void OnEnable()
        {
            // Sets the input's placeholder text each time the popup is enabled.
            _name.defaultText = AstroLordsLocalization.getValue("YOU_CAN_TYPE_HERE");
        }
        private void OnClanCreateConfirmed(bool confirmed) {
            if(!confirmed) {
                return;
            }
            _waiting.ShowWaiting();
            // Sends the input text as it is; no name check is done before the request.
            ClanController.SendCreate(_name.text, OnClanCreateResponse);
        }

        private void OnClanCreateResponse(bool success) {
            _waiting.Hide();
            if(success) {
                PopUpController.Instance.closeAllPopups();
                PopUpController.Instance.showAlertWithMessageKey("CLAN_CREATED");
            }
        }

        public void OnClosePressed() {
            PopUpController.Instance.closePopup();
        }

        #endregion
    }
}
