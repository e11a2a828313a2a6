/*
 * Drives a spy-sending confirmation pop-up that shows the out-of-radar espionage price and a
 * countdown until spies may be sent again. When data arrives, DataHasChanged works out
 * _nextTeleportTime from the war cooldown and fills the price widgets. The once-a-second timer
 * callback, subscribed only while the object is enabled, rewrites the countdown from that shared
 * field. Confirming closes pop-ups, rechecks the war target and the cooldown, then calls the
 * static SendEspionageOutOfRadarRange. isAcceptToSendSpies is a standalone static check, and the
 * whole class is marked obsolete.
 */
using System.Linq;
using AstroLords.UI.Diplomacy.Domain;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using UnityEngine;

using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.UI.Missions
{
    [System.Obsolete]
    public class SpyTeleportConfirmationPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<SendSpiesPopUpData>
    {
        [SerializeField]
        private UISprite _sprBigResource;

        [SerializeField]
        private UISprite _sprSmallResource;

        [SerializeField]
        private UILabel _lblCountResource;

        [SerializeField]
        private UILabel _lblTimer;

        /// <summary>
        /// Server-tick moment after which sending is allowed; set in DataHasChanged and read by
        /// both the countdown and the confirm handler.
        /// </summary>
        private long _nextTeleportTime;

        /// <summary>
        /// Returns true for the default mission type, when there is no relation or an aggression
        /// relation, or when any of the player's extended bases has the destination base in radar
        /// range per OortService; it returns false only when none of these holds.
        /// </summary>
        public static bool isAcceptToSendSpies(MissionDestinationBaseInfo destination, MissionType missionType)
        {
            if (missionType == default(MissionType))
            {
                return true;
            }

            DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(destination.username, PlayerType.USER);

            if (relation == null || relation is AgressionInfo)
            {
                return true;
            }

            foreach (var item in BasesService.instance.ExtendedBases)
            {
                if (OortService.instance.isAcceptBasesByRadarRange(item, destination.destinationBase))
                {
                    return true;
                }
            }

            return false;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            SingleTimer.Instance.OnceASecond += OnceASecond;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            SingleTimer.Instance.OnceASecond -= OnceASecond;
        }

        protected override void DataHasChanged(string key, SendSpiesPopUpData data)
        {
            base.DataHasChanged(key, data);

            long delyay = 0;
            // new DateTime().Ticks is 0, so outside a war the result is max(0 + 0, serverTick),
            // which is the current server tick and a zero countdown.
            long lastEspionageDate = new System.DateTime().Ticks;

            var relation = DiplomacyService.instance.getRelation(data.destination.username, PlayerType.USER);

            if (relation is WarInfo)
            {
                var war = DiplomacyService.instance.getWarRelation(data.destination.username);
                delyay = ConfigController.Instance.getConfig<MissionConfig>().espionageMissionCooldownInterval;
                lastEspionageDate = (war.baseById(data.destination.destinationBase.id) as WarBaseInfo).lastEspionageDate;
            }



            _nextTeleportTime = MathUtil.Max(lastEspionageDate + delyay, AppUtils.serverTick);

            // Only the first entry of the price quantities is shown because the loop breaks after
            // one pass; an empty dictionary leaves the widgets as they were.
            var sendOutRadarRangeEntities = ConfigController.Instance.getConfig<MissionConfig>().espionageMissionSendOutRadarRangePrice.Quantities;

            foreach (EntityType et in sendOutRadarRangeEntities.Keys)
            {
                _sprBigResource.spriteName = AtlasManager.GetEntityPicName(et, true);
                _sprSmallResource.spriteName = AtlasManager.GetEntityPicName(et, false);
                _lblCountResource.text = sendOutRadarRangeEntities[et].ToString();
                break;
            }

            // Refresh the countdown at once instead of waiting up to a second for the timer.
            OnceASecond();
        }

        private void OnceASecond()
        {
            // Remaining time is the next teleport date minus the shown time, added to DateTime
            // zero so DateUtils.getTimeDate can format the span as a clock value.
            _lblTimer.text = AstroLordsLocalization.getValue("SEND_SPIES_ACCESS") + DateUtils.getTimeDate(new System.DateTime().Add(DateUtils.Substract(AppUtils.dateByTimestamp(_nextTeleportTime), AppGlobalVariables.ShownTime)));
        }

        private void OnDeiteriumSpendConfirmPressed()
        {
            // Two calls close two pop-ups in turn.
            PopUpController.Instance.closePopup();
            PopUpController.Instance.closePopup();

            var relation = DiplomacyService.instance.getRelation(GetData.destination.username, PlayerType.USER);

            if (relation is WarInfo)
            {
                var war = DiplomacyService.instance.getWarRelation(GetData.destination.username);

                // During a war, sending stops silently if the war relation is gone, there is no
                // destination base, or that base is no longer part of the war.
                if (war == null || GetData.destination.destinationBase == null || !war.isExistBase(GetData.destination.destinationBase.id))
                {
                    return;
                }
            }

            if (_nextTeleportTime > AppUtils.serverTick) //time is not over
            {
                return;
            }

            SendEspionageOutOfRadarRange(GetData, false, null);
        }

        public static void SendEspionageOutOfRadarRange(SendSpiesPopUpData data, bool isAccelerated, System.Action<bool> onResponse)
        {
            // The last espionage time is updated before the mission request is made, not in its
            // callback.
            DiplomacyService.instance.updateLastEspionageTime(data.destination);

            // The callback is optional; when one is given, it receives true if a mission object
            // came back and false otherwise.
            PlayerModel.CurrPlayer.Missions.createEspionageOutOfRadarRange(data.current.id, data.sentSpies, isAccelerated, data.destination, mission => { if (onResponse != null) onResponse(mission != null); });
        }

        private void OnDeiteriumSpendRejectPressed()
        {
            PopUpController.Instance.closePopup();
        }
    }
}
