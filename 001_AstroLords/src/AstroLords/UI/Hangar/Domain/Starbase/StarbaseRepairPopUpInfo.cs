/*
 * Builds the data for a starbase equipment repair pop-up: the repair points one piece of equipment
 * needs and a buffed repair rate, from which the estimated repair time is derived. The constructor
 * picks the radar rate or the cannon rate once and caches it, so later buff changes don't alter
 * GetRepairTime on an existing instance.
 */
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Domain.Config;
using AstroLords.Domain.Hangar;
using AstroLords.Player;
using AstroLords.Services;
using System;

namespace AstroLords.UI.Hangar.Domain.Starbase {
    public class StarbaseRepairPopUpInfo {
        public readonly IReadonlyStarbaseEquipmentModel EquipmentInfo;
        public readonly bool isRadarInfo;
        private float _repairPerformance = 0;
        private long _requiredPoints;

        public StarbaseRepairPopUpInfo( IReadonlyStarbaseEquipmentModel equipmentInfo ) {
            isRadarInfo = equipmentInfo is StarbaseRadarModel;
            EquipmentInfo = equipmentInfo;
            _requiredPoints = equipmentInfo.repairRequirementInfo.points;
            float cannonRepairPerformance = StarbaseConfig.Instance.RepairEquipmentPerformance;
            if ( isRadarInfo ) {
                _repairPerformance = CalcRadarRepairPerformance();
            } else {
                _repairPerformance = CalcCannonRepairPerformance();
            }
        }

        /// <summary>
        /// Divides the required points by the cached rate, truncates the quotient to a long and
        /// turns it into a date through AppUtils; e.g. 600 points at a rate of 2 gives 300.
        /// </summary>
        public DateTime GetRepairTime {
            get { return AppUtils.dateByTimestampWithoutZone( (long)( _requiredPoints / _repairPerformance ) ); }
        }

        /// <summary>
        /// Wraps the configured default in a BuffableFloat for the cannon repair buff, the shown
        /// player and the current base. It reads the buffed value once and destroys the wrapper
        /// before returning.
        /// </summary>
        public static float CalcCannonRepairPerformance() {
            float defaultValue = StarbaseConfig.Instance.RepairEquipmentPerformance;
            BuffableFloat cannonBuff = new BuffableFloat( defaultValue, "STARBASE/CANNON/REPAIR_PERFORMANCE", BaseView2.ShownPlayer.Id, new PredicatesCollection().AddBaseId( BasesService.instance.CurrentBase.id ) );
            float result = cannonBuff.Value;
            cannonBuff.Destroy();
            return result;
        }

        /// <summary>
        /// Works the same way as the cannon calculation but uses the radar repair buff key.
        /// </summary>
        public static float CalcRadarRepairPerformance() {
            float defaultValue = StarbaseConfig.Instance.RepairEquipmentPerformance;
            BuffableFloat radarBuff = new BuffableFloat( defaultValue, "STARBASE/RADAR/REPAIR_PERFORMANCE", BaseView2.ShownPlayer.Id, new PredicatesCollection().AddBaseId( BasesService.instance.CurrentBase.id ) );
            float result = radarBuff.Value;
            radarBuff.Destroy();
            return result;
        }
    }
}
