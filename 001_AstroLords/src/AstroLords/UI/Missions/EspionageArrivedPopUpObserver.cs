/*
 * Drives the popup shown when an espionage mission arrives, refreshing its widgets whenever the
 * observed mission changes and offering actions against the spied base. Attacking opens the attack
 * popup pre-filled with the spied player and base. The pirate-raid action swaps this popup for the
 * spy-sending one. Inspecting a base shows a waiting overlay until the base view request calls
 * back.
 */
using AstroLords.Domain.Diplomacy;

namespace AstroLords.UI.Missions
{
    using Base;

    using Configs;

    using Diplomacy.Domain;

    using Domain.Missions;

    using Player;

    using UnityEngine;

    /// <summary>
    /// watching alien base
    /// </summary>
    public class EspionageArrivedPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<EspionageMissionInfo>
    {
        [SerializeField]
        private BoxCollider _targetButton;

        [SerializeField]
        private UISprite _sprWinIcon;

        [SerializeField]
        private WaitingArrowWithBlackout _watchBaseWaiting;

        protected override void DataHasChanged(string key, EspionageMissionInfo data)
        {
            base.DataHasChanged(key, data);

            SetValueToListener(data, this.gameObject);

            // The target button responds only when the destination is a user player.
            _targetButton.enabled = data.destination.playerType == PlayerType.USER;
            if (null != _sprWinIcon)
            {
                // With no data, or any status other than RESULT_FAULT, the win icon is shown;
                // MakePixelPerfect then resizes the sprite to its native size.
                _sprWinIcon.spriteName = GetData != null && GetData.resultStatus == MissionResultStatus.RESULT_FAULT ? "defeat-mission" : "win-mission";
                _sprWinIcon.MakePixelPerfect();
            }
        }

        public void onAttackClick(EspionageMissionInfo data)
        {
            // Passing null as source leaves SourceBaseId at the currently shown base.
            SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(data.destination.username, data.destination.playerType, data.destination.destinationBase, null));
        }

        public void onCreatePirateRaidClick(EspionageMissionInfo data)
        {
            PopUpController.Instance.closePopup();
            PopUpController.Instance.showPopUpWithData("Missions/PirateRaid/send_spy_popup", new AstroLords.UI.Diplomacy.Domain.SendSpiesPopUpData(MissionType.PIRATE_RAID));
        }

        public void onInspectAlienBaseClick(EspionageMissionInfo data)
        {
            _watchBaseWaiting.ShowWaiting();
            EspionagePopUpBehaviour.WatchPlayerBase(data.destination.originalUserName, data.destination.destinationBase.id, () => _watchBaseWaiting.Hide());
        }
    }
}
