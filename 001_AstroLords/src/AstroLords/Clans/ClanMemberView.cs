/*
 * Shows a clan member either as a list row or, through ShowInfo, as a detail popup. The row shows
 * the number, avatar, role and alternating background. Its buttons open the info popup, the player
 * profile, a mail window, or expel the member after confirmation.
 */
using AstroLords.Commands;
using AstroLords.InternalMail;
using UnityEngine;

namespace AstroLords.Clans
{
    public class ClanMemberView : MonoBehaviour
    {
        #region Serialized Private Fields

        [SerializeField]
        private UILabel _number;
        [SerializeField]
        private AvatarView _avatar;
        [SerializeField]
        private UILabel _rank;
        [SerializeField]
        private GameObject _backOdd;
        [SerializeField]
        private GameObject _backEven;

        #endregion

        #region Private Fields

        private ClanMemberModel _member;

        #endregion

        #region Public Methods

        /// <summary>
        /// ind is the 1-based list position, so member 3 shows "3" with the odd background.
        /// </summary>
        public void Show(ClanMemberModel clanMemberModel, int ind) {
            _member = clanMemberModel;
            if (_number != null) {
                _number.text = ind.ToString();
            }
            if(_avatar != null) {
                _avatar.SetUser(clanMemberModel.Name);
            }
            if (_rank != null)
            {
                _rank.text = clanMemberModel.LocalizedRole;
            }
            if (_backOdd != null)
            {
                _backOdd.SetActive((ind % 2) == 1);
            }

            if (_backEven != null)
            {
                _backEven.SetActive((ind % 2) == 0);
            }
        }

        public static void ShowInfo(ClanMemberModel clanMemberModel) {
            ClanMemberView memberView = PopUpController.Instance.showPopUp("Clan/ClanMemberPopup").GetComponent<ClanMemberView>();
            // Passes -1 for the popup. In C#, -1 % 2 is -1, so neither background is turned on,
            // and the number label shows "-1" if the popup has one.
            memberView.Show(clanMemberModel, -1);
        }
        #endregion

        #region Callbacks

        private void OnInfoPressed() {
            // Shows the same member in a separate popup, not inside this row.
            ShowInfo(_member);
        }

        private void OnProfilePressed() {
            OpenProfileButton.TryOpenProfile(_member.Name);
        }

        private void OnMessagePressed() {
            MailPopupView.ShowMessageTo(_member.Name);
        }

        private void OnExpellPressed() {
            ConfirmationPopup.Show(OnConfirmPressed, AstroLordsLocalization.getValue("EXPELL_CONFIRMATION"));
        }

        /// <summary>
        /// Cancelling leaves the popup open.
        /// </summary>
        private void OnConfirmPressed(bool confirmed) {
            if(!confirmed) {
                return;
            }

            ClanController.SendKick(_member.Name, OnKickResponse);
        }

        private void OnKickResponse(bool success) {
            OnClosePressed();
        }

        private void OnClosePressed() {
            PopUpController.Instance.closePopup();
        }
        #endregion
    }
}
