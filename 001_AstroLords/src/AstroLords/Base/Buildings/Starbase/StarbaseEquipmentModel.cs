/*
 * A cannon or radar slot of a starbase, read from the starbase data:
 * {"index", "broken", "repairing", "repairingStartDate", "repairingEndDate" (server ms),
 *  "repairRequirement": EquipmentRepairRequirementInfo data}.
 * The starbase level that opens the slot comes from StarbaseConfig. A repair ends at its end date;
 * until then the slot stays broken.
 */
using AstroLords.Buffs;
using AstroLords.Domain.Config;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Observers;
using AstroLords.Player;
using Astrolords.Datatypes;

namespace AstroLords.Base.Buildings.Starbase
{
    /// <summary>
    /// Holds the repair state that cannon and radar slots share. Break, StartRepairing and
    /// FinishRepairing change that state and notify observers, and subclasses supply the opening
    /// level, the localization stem and the buff key for repair speed.
    /// </summary>
    public abstract class StarbaseEquipmentModel : Observable, IReadonlyStarbaseEquipmentModel
    {
        private readonly int _index;
        private readonly long _baseId;
        private readonly long _playerId;
        /// <summary>
        /// Break sets _broken and clears _repairing. StartRepairing sets _repairing but leaves
        /// _broken alone, and only FinishRepairing clears both.
        /// </summary>
        private bool _broken;
        private bool _repairing;
        /// <summary>
        /// Set only by StartRepairing. FinishRepairing and Break leave the old dates in place.
        /// </summary>
        private long _repairingStartDate;
        private long _repairingEndDate;
        /// <summary>
        /// Null when the data had no "repairRequirement"; GetRepairDuration then returns 0.
        /// </summary>
        private readonly EquipmentRepairRequirementInfo _repairRequirementInfo;

        protected StarbaseEquipmentModel(int index, long baseId, long playerId, bool broken, bool repairing,
            long repairingStartDate, long repairingEndDate, EquipmentRepairRequirementInfo repairRequirementInfo)
        {
            _index = index;
            _baseId = baseId;
            _playerId = playerId;
            _broken = broken;
            _repairing = repairing;
            _repairingStartDate = repairingStartDate;
            _repairingEndDate = repairingEndDate;
            _repairRequirementInfo = repairRequirementInfo;
        }

        /// <summary>
        /// An "index" key in the data overrides the index passed in. Missing flags read as false
        /// and missing dates as 0.
        /// </summary>
        protected StarbaseEquipmentModel(CommandData data, int index, long baseId, long playerId)
            : this(data.GetInt("index", index), baseId, playerId,
                data.GetBool("broken", false),
                data.GetBool("repairing", false),
                data.GetLong("repairingStartDate", 0L),
                data.GetLong("repairingEndDate", 0L),
                data.ContainsKey("repairRequirement") ? new EquipmentRepairRequirementInfo(data.GetCommandData("repairRequirement")) : null)
        {
        }

        protected long BaseId
        {
            get { return _baseId; }
        }

        protected long PlayerId
        {
            get { return _playerId; }
        }

        public int index
        {
            get { return _index; }
        }

        public bool broken
        {
            get { return _broken; }
        }

        public bool repairing
        {
            get { return _repairing; }
        }

        public long repairingStartDate
        {
            get { return _repairingStartDate; }
        }

        public long repairingEndDate
        {
            get { return _repairingEndDate; }
        }

        public EquipmentRepairRequirementInfo repairRequirementInfo
        {
            get { return _repairRequirementInfo; }
        }

        /// <summary>
        /// Returns the same value as repairingStartDate.
        /// </summary>
        public long GetStartRepairingTime
        {
            get { return _repairingStartDate; }
        }

        /// <summary>
        /// Returns the same value as repairingEndDate.
        /// </summary>
        public long GetEndRepairingTime
        {
            get { return _repairingEndDate; }
        }

        /// <summary>
        /// Subclasses return int.MaxValue for an index past the config's slot count.
        /// </summary>
        public abstract int accessibleLevel { get; }

        /// <summary>
        /// The localization key stem of the slot: its picture is the stem + "_PICTURE", its title
        /// + "_TITLE" and its description + "_DESCRIPTION".
        /// </summary>
        public abstract string GetLocalizeSpriteName { get; }

        protected abstract string RepairPerformanceKey { get; }

        public string GetLocalizeName
        {
            get { return AstroLordsLocalization.getValue(GetLocalizeSpriteName + "_TITLE"); }
        }

        public string GetLocalizeDescription
        {
            get { return AstroLordsLocalization.getValue(GetLocalizeSpriteName + "_DESCRIPTION"); }
        }

        public string SpriteName
        {
            get { return AstroLordsLocalization.getValue(GetLocalizeSpriteName + "_PICTURE"); }
        }

        /// <summary>
        /// A broken slot shows its own "_BROKEN_PICTURE" key instead of the normal picture.
        /// </summary>
        public string Ico
        {
            get { return _broken ? AstroLordsLocalization.getValue(GetLocalizeSpriteName + "_BROKEN_PICTURE") : SpriteName; }
        }

        /// <summary>
        /// How long a repair takes: the repair points at the base's repair performance.
        /// </summary>
        public long GetRepairDuration()
        {
            if (_repairRequirementInfo == null)
            {
                return 0;
            }
            // A buffable value, scoped to the player and this base, is made for each call, read
            // once and destroyed at once.
            var performance = new BuffableFloat(StarbaseConfig.Instance.RepairEquipmentPerformance, RepairPerformanceKey,
                _playerId, new PredicatesCollection().AddBaseId((int)_baseId));
            float value = performance.Value;
            performance.Destroy();
            // The repair points are divided by the performance and truncated. For example, 600
            // points at a performance of 2 gives 300. A performance of 0 or less returns 0 instead
            // of dividing.
            return value <= 0 ? 0 : (long)(_repairRequirementInfo.points / value);
        }

        public void StartRepairing(long startDate, long endDate)
        {
            _repairing = true;
            _repairingStartDate = startDate;
            _repairingEndDate = endDate;
            NotifyObservers();
        }

        public void FinishRepairing()
        {
            _repairing = false;
            _broken = false;
            NotifyObservers();
        }

        public void Break()
        {
            _broken = true;
            _repairing = false;
            NotifyObservers();
        }

        public abstract StarbaseEquipmentModel Clone();
    }
}
