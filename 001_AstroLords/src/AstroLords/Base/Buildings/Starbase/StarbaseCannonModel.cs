/*
 * A cannon slot of a starbase: the equipment data plus the shells loaded,
 * {"weaponType": entity type, "quantity": n}. Its sector and opening level come from
 * StarbaseConfig by its index.
 */
using AstroLords.Domain.Config;
using AstroLords.Domain.Hangar.Starbase;
using Astrolords.Datatypes;

namespace AstroLords.Base.Buildings.Starbase
{
    /// <summary>
    /// A cannon slot. Its weapon type and quantity come on top of the shared repair state, and its
    /// sector and opening level are looked up in StarbaseConfig by index.
    /// </summary>
    public class StarbaseCannonModel : StarbaseEquipmentModel, IReadonlyStarbaseCannonModel
    {
        public const string LocalizationKey = "STARBASE_CANNON";

        /// <summary>
        /// EntityType.None means no shells are loaded. The constructor keeps the data as given, and
        /// only SetWeapon forces None together with 0.
        /// </summary>
        private EntityType _weaponType;
        private int _quantity;

        public StarbaseCannonModel(CommandData data, int index, long baseId, long playerId)
            : base(data, index, baseId, playerId)
        {
            _weaponType = data.ContainsKey("weaponType") ? (EntityType)data.GetInt("weaponType") : EntityType.None;
            _quantity = data.GetInt("quantity", 0);
        }

        /// <summary>
        /// Copy constructor for Clone. The equipment fields go through the public getters into the
        /// base's full constructor.
        /// </summary>
        private StarbaseCannonModel(StarbaseCannonModel other)
            : base(other.index, other.BaseId, other.PlayerId, other.broken, other.repairing, other.repairingStartDate,
                other.repairingEndDate, other.repairRequirementInfo)
        {
            _weaponType = other._weaponType;
            _quantity = other._quantity;
        }

        public static string GetPicName()
        {
            return AstroLordsLocalization.getValue(LocalizationKey + "_PICTURE");
        }

        public EntityType weaponType
        {
            get { return _weaponType; }
        }

        public int quantity
        {
            get { return _quantity; }
        }

        /// <summary>
        /// Looked up in the config on every read; the value is not stored.
        /// </summary>
        public int sector
        {
            get { return StarbaseConfig.Instance.GetSectorByIndex(index); }
        }

        /// <summary>
        /// An index past the config's cannon slot count gives int.MaxValue, which no starbase level
        /// reaches.
        /// </summary>
        public override int accessibleLevel
        {
            get
            {
                StarbaseConfig config = StarbaseConfig.Instance;
                return index < config.CannonSlotsCount ? config.GetAccessibleLevel(index) : int.MaxValue;
            }
        }

        /// <summary>
        /// Each sector has its own keys. For example, sector 2 gives "STARBASE_CANNON_2", whose
        /// title is "STARBASE_CANNON_2_TITLE".
        /// </summary>
        public override string GetLocalizeSpriteName
        {
            get { return LocalizationKey + "_" + sector; }
        }

        protected override string RepairPerformanceKey
        {
            get { return PredicateContainerManager.StarbaseCannonRepairPerfomace; }
        }

        /// <summary>
        /// Loads the shells; a quantity of 0 or less empties the cannon.
        /// </summary>
        public void SetWeapon(EntityType type, int quantity)
        {
            // For example, SetWeapon(type, 0) stores None and 0, and the given type is discarded.
            if (quantity <= 0)
            {
                _weaponType = EntityType.None;
                _quantity = 0;
            }
            else
            {
                _weaponType = type;
                _quantity = quantity;
            }
            NotifyObservers();
        }

        public override StarbaseEquipmentModel Clone()
        {
            return new StarbaseCannonModel(this);
        }
    }
}
