/*
 * A radar slot of a starbase: the equipment data plus, optionally, "radarRadius"; without it the
 * radius is StarbaseConfig's radius at the level that opens the slot.
 */
using AstroLords.Domain.Config;
using AstroLords.Domain.Hangar.Starbase;
using Astrolords.Datatypes;

namespace AstroLords.Base.Buildings.Starbase
{
    /// <summary>
    /// A radar slot. Its radius comes from the data or from the config, and its opening level comes
    /// from the radar entries of StarbaseConfig.
    /// </summary>
    public class StarbaseRadarModel : StarbaseEquipmentModel, IReadonlyStarbaseRadarModel
    {
        public const string LocalizationKey = "STARBASE_RADAR";

        /// <summary>
        /// Fixed when the slot is built, and copied unchanged by Clone.
        /// </summary>
        private readonly float _radarRadius;

        public StarbaseRadarModel(CommandData data, int index, long baseId, long playerId)
            : base(data, index, baseId, playerId)
        {
            // When the index is past the config's radar slots, accessibleLevel is int.MaxValue, so
            // the radius of level 0 is used instead.
            _radarRadius = data.ContainsKey("radarRadius")
                ? data.GetFloat("radarRadius")
                : StarbaseConfig.Instance.GetRadarRadius(accessibleLevel == int.MaxValue ? 0 : accessibleLevel);
        }

        private StarbaseRadarModel(StarbaseRadarModel other)
            : base(other.index, other.BaseId, other.PlayerId, other.broken, other.repairing, other.repairingStartDate,
                other.repairingEndDate, other.repairRequirementInfo)
        {
            _radarRadius = other._radarRadius;
        }

        public static string GetPicName()
        {
            return AstroLordsLocalization.getValue(LocalizationKey + "_PICTURE");
        }

        public float radarRadius
        {
            get { return _radarRadius; }
        }

        public override int accessibleLevel
        {
            get
            {
                StarbaseConfig config = StarbaseConfig.Instance;
                // Works like the cannon's level, but against the radar slot count and radar
                // levels.
                return index < config.RadarSlotsCount ? config.GetAccessibleRadarLevel(index) : int.MaxValue;
            }
        }

        public override string GetLocalizeSpriteName
        {
            // Every radar slot uses this one stem, unlike cannons, which add their sector.
            get { return LocalizationKey; }
        }

        protected override string RepairPerformanceKey
        {
            get { return PredicateContainerManager.StarbaseRadarRepairPerfomace; }
        }

        public override StarbaseEquipmentModel Clone()
        {
            return new StarbaseRadarModel(this);
        }
    }
}
