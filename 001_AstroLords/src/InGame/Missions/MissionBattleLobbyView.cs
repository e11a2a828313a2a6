/*
 * The lobby of a mission battle: shows which lords fight on each side (MissionGetLordsInvolvedToBattle)
 * and joins the battle with a chosen lord, or with none so that the server picks (MissionJoinBattle).
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

namespace InGame.Missions
{
    public class MissionBattleLobbyView : MonoBehaviour
    {
        private const string PopupName = "Missions/MissionBattleLobbyPopup";
        /// <summary>
        /// Captain id sent by both join handlers when no lord is given; a real lord's Id is sent
        /// otherwise.
        /// </summary>
        private const long AutoSelectedCaptain = -1;

        [SerializeField]
        private WaitingArrowWithBlackout _waiting;

        private string _missionId;

        public List<LordInfo> Attackers { get; private set; }

        public List<LordInfo> Defenders { get; private set; }

        public static void Show(string missionId)
        {
            MissionBattleLobbyView view = PopUpController.Instance.showPopUp(PopupName).GetComponent<MissionBattleLobbyView>();
            if (view != null)
            {
                view.Init(missionId);
            }
        }

        /// <summary>
        /// The lists are replaced by empty ones before the request, so until the reply comes, or if
        /// it fails, readers see no lords rather than an older lobby's.
        /// </summary>
        private void Init(string missionId)
        {
            _missionId = missionId;
            Attackers = new List<LordInfo>();
            Defenders = new List<LordInfo>();
            _waiting.ShowWaiting();
            MissionController.SendGetCaptainsInMissionBattleLobby(missionId, OnCaptainsReceived);
        }

        private void OnCaptainsReceived(bool success, List<LordInfo> attackers, List<LordInfo> defenders)
        {
            // Unity's overloaded equality makes a destroyed view compare equal to null, so a reply
            // arriving after the popup closed is dropped before it touches _waiting.
            if (this == null)
            {
                return;
            }
            _waiting.Hide();
            if (!success)
            {
                return;
            }
            // The view holds the reply's own lists, as given.
            Attackers = attackers;
            Defenders = defenders;
        }

        public void OnJoinWithCaptainPressed(LordInfo captain)
        {
            // A null captain goes the same way as OnJoinPressed.
            Join(captain == null ? AutoSelectedCaptain : captain.Id);
        }

        public void OnJoinPressed()
        {
            Join(AutoSelectedCaptain);
        }

        private void Join(long captainId)
        {
            _waiting.ShowWaiting();
            // The waiting arrow stays up until the reply; only a success closes the popup, so
            // after a failure the player can pick again.
            MissionController.SendJoinMissionBattle(captainId, _missionId, success =>
            {
                if (this == null)
                {
                    return;
                }
                _waiting.Hide();
                if (success)
                {
                    PopUpController.Instance.closePopup();
                }
            });
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }
    }
}
