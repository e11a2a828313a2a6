/*
 * Shows one row for an outgoing clan invitation, with an avatar and alternating backgrounds, and
 * lets the user withdraw it after a confirmation popup. The withdraw request goes through
 * ClanController, and the waiting arrow is hidden whatever the result.
 */
using AstroLords.Commands;
using UnityEngine;

namespace AstroLords.Clans
{
    public class ClanInviteView : MonoBehaviour
    {
        #region Serialized Private Fields

        [SerializeField]
        private AvatarView _avatar;
        [SerializeField]
        private GameObject _backOdd;
        [SerializeField]
        private GameObject _backEven;
        [SerializeField]
        private WaitingArrowWithBlackout _waiting;

        #endregion

        private string _playerName;

        #region Public Methods

        /// <summary>
        /// Odd indexes show the odd background and even ones the even background, so a run of rows
        /// alternates. ClanView passes indexes that continue after the member rows.
        /// </summary>
        public void Show(string playerName, int ind) {
            _playerName = playerName;
            if(_avatar != null) {
                _avatar.SetUser(_playerName);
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

        private void OnWithdrawPressed() {
            ConfirmationPopup.Show(OnWithdrawConfirmed, AstroLordsLocalization.getValue("WITHDRAW_INVITE_CONFIRMATION"));
        }

        /// <summary>
        /// Cancelling does nothing; only a confirmed withdraw shows the arrow and sends the
        /// request.
        /// </summary>
        private void OnWithdrawConfirmed(bool confirmed) {
            if(!confirmed) {
                return;
            }
            _waiting.ShowWaiting();
            ClanController.SendInviteWithdraw(_playerName, (success) => {
                // Hides the arrow on both success and failure; this row does not change the model
                // itself.
                _waiting.Hide();
            });
        }

        #endregion
    }
}
