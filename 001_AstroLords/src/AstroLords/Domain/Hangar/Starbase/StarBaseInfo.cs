/*
 * A starbase as the hangar and the cloud screens show it: a snapshot of a base's starbase
 * building (level, switch state, slots, card capacities) whose cannon and radar slots are the
 * model's own objects, so a repair or a loading started through it reaches the base model.
 * The switch fields may be set by the screens to show a switch they started.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Domain.Config;
using AstroLords.Hangar;
using AstroLords.Player;

namespace AstroLords.Domain.Hangar.Starbase
{
    /// <summary>
    /// The constructor also fills the inherited statistics (cannon and radar limits, working
    /// counts, radar radius, current health) from the model.
    /// </summary>
    public class StarBaseInfo : StarBaseStatistics
    {
        /// <summary>
        /// Keys of the two buffable values that RefreshStarbaseBuffs builds for the health and
        /// shell limits.
        /// </summary>
        public const string HealthLimitKey = "HEALTH_LIMIT";
        public const string WeaponLimitKey = "WEAPON_LIMIT";

        public readonly long id;
        public readonly long BaseId;
        public readonly long PlayerId;
        public readonly EntityType type;
        /// <summary>
        /// The constructor casts each model element to its concrete class, so a model yielding
        /// another implementation throws InvalidCastException here.
        /// </summary>
        public readonly List<StarbaseCannonModel> cannons = new List<StarbaseCannonModel>();
        public readonly List<StarbaseRadarModel> radars = new List<StarbaseRadarModel>();

        /// <summary>
        /// These are copied once at construction and are not refreshed from the model afterwards.
        /// </summary>
        public bool enabled;
        public bool switching;
        public bool accelerated;
        public long SwitchingEndDate;

        public int artefactsCapacity;
        public int improvesCapacity;
        public int officersCapacity;

        /// <summary>
        /// Null when the player or base could not be found; CardsHolder then returns null and
        /// RefreshStarbaseBuffs does nothing.
        /// </summary>
        private readonly IReadonlyStarbaseModel _starbase;
        private int _level;

        /// <summary>
        /// Looks the starbase up through PlayerModel; an unknown player or base yields an empty
        /// info with id -1.
        /// </summary>
        public StarBaseInfo(long baseId, long playerId)
            : this(GetStarbase(baseId, playerId), baseId, playerId)
        {
        }

        /// <summary>
        /// The starbase must not be null here, because its BaseId and PlayerId are read before the
        /// shared constructor runs.
        /// </summary>
        public StarBaseInfo(IReadonlyStarbaseModel starbase)
            : this(starbase, starbase.BaseId, starbase.PlayerId)
        {
        }

        private StarBaseInfo(IReadonlyStarbaseModel starbase, long baseId, long playerId)
        {
            _starbase = starbase;
            BaseId = baseId;
            PlayerId = playerId;
            // Empty info: id -1, type Starbase, level 0, no cannons or radars and all capacities
            // 0.
            if (starbase == null)
            {
                id = -1;
                type = EntityType.Starbase;
                return;
            }
            id = starbase.Id;
            type = starbase.BuildingType;
            _level = starbase.Level;
            enabled = starbase.Switch.Enabled;
            switching = starbase.Switch.Switching;
            accelerated = starbase.Switch.Accelerated;
            SwitchingEndDate = starbase.Switch.SwitchingEndTime;
            foreach (IReadonlyStarbaseCannonModel cannon in starbase.Cannons)
            {
                cannons.Add((StarbaseCannonModel)cannon);
            }
            foreach (IReadonlyStarbaseRadarModel radar in starbase.Radars)
            {
                radars.Add((StarbaseRadarModel)radar);
            }
            artefactsCapacity = starbase.ArtefactsCapacity;
            improvesCapacity = starbase.ImprovesCapacity;
            officersCapacity = starbase.OfficersCapacity;
            cannonLimit = starbase.CannonsCount;
            radarLimit = starbase.RadarsCount;
            repairedCannonsCount = starbase.WorkingCannonsCount;
            repairedRadarsCount = starbase.WorkingRadarsCount;
            radarRadius = starbase.RadarRadius;
            // Health starts at the model's limit; RefreshStarbaseBuffs later replaces it with the
            // buffed limit.
            currentHealth = starbase.HealthLimit;
        }

        /// <summary>
        /// Returns null when the player is unknown or has no base with this id.
        /// </summary>
        private static IReadonlyStarbaseModel GetStarbase(long baseId, long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            IReadonlyBaseModel baseModel = player == null ? null : player.GetBaseModel(baseId);
            return baseModel == null ? null : baseModel.Starbase;
        }

        /// <summary>
        /// The starbase building type of the base: Starbase or StarbasePremium.
        /// </summary>
        public static EntityType GetStarbaseType(long baseId, long playerId)
        {
            IReadonlyStarbaseModel starbase = GetStarbase(baseId, playerId);
            // A missing starbase is reported as the plain Starbase type.
            return starbase == null ? EntityType.Starbase : starbase.BuildingType;
        }

        public static int CalcStarbaseShellsLimit(long baseId, long playerId)
        {
            IReadonlyStarbaseModel starbase = GetStarbase(baseId, playerId);
            // No starbase means a limit of 0.
            return starbase == null ? 0 : starbase.WeaponLimit;
        }

        public static int CalcStarbaseHealthLimit(long baseId, long playerId)
        {
            IReadonlyStarbaseModel starbase = GetStarbase(baseId, playerId);
            // No starbase means a limit of 0.
            return starbase == null ? 0 : starbase.HealthLimit;
        }

        public StarbaseConfig Config
        {
            get { return StarbaseConfig.Instance; }
        }

        public int Level
        {
            get { return _level; }
        }

        public IReadonlyCardsHolder CardsHolder
        {
            get { return _starbase == null ? null : _starbase.CardsHolder; }
        }

        public IReadonlyStarbaseCannonModel GetCannonByIndex(int index)
        {
            // Out-of-range indices give null instead of throwing.
            return index >= 0 && index < cannons.Count ? cannons[index] : null;
        }

        public IReadonlyStarbaseRadarModel GetRadarByIndex(int index)
        {
            return index >= 0 && index < radars.Count ? radars[index] : null;
        }

        public int WeaponLimit
        {
            // Returns the inherited weaponLimit field, not the model's WeaponLimit that
            // CalcStarbaseShellsLimit reads.
            get { return weaponLimit; }
        }

        public int getCurrentWeaponsCount
        {
            get
            {
                // Sums the loaded quantity of every cannon, opened or not: quantities 3, 0 and 5
                // give 8.
                int count = 0;
                foreach (StarbaseCannonModel cannon in cannons)
                {
                    count += cannon.quantity;
                }
                return count;
            }
        }

        /// <summary>
        /// The cannons opened at the starbase's level.
        /// </summary>
        public int cannonCount
        {
            get
            {
                int count = 0;
                foreach (StarbaseCannonModel cannon in cannons)
                {
                    // A cannon counts once the starbase level reaches its accessible level: at
                    // level 2, cannons opening at 1, 2 and 3 give 2.
                    if (cannon.accessibleLevel <= _level)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public int RepairedCannonsCount
        {
            get { return repairedCannonsCount; }
        }

        /// <summary>
        /// The indices of the opened cannons that are broken.
        /// </summary>
        public HashSet<int> getStarbaseDamagedCannons()
        {
            var result = new HashSet<int>();
            foreach (StarbaseCannonModel cannon in cannons)
            {
                if (cannon.accessibleLevel <= _level && cannon.broken)
                {
                    // The set holds each cannon's own index value, not its position in the list.
                    result.Add(cannon.index);
                }
            }
            return result;
        }

        public bool isFullSlotForCardType(EntityType cardType)
        {
            IReadonlyCardsHolder cards = CardsHolder;
            // Without a cards holder the count is 0, so a slot type is full only when its capacity
            // is 0 or less.
            int count = cards == null ? 0 : cards.GetCardsCountByType(cardType);
            switch (cardType)
            {
                case EntityType.Artifact:
                    return count >= artefactsCapacity;
                case EntityType.Improve:
                    return count >= improvesCapacity;
                case EntityType.Officer:
                    return count >= officersCapacity;
                // Card types other than artifacts, improvements and officers never count as full.
                default:
                    return false;
            }
        }

        public bool CardTypeNameAlreadyExists(EntityType cardType, string name)
        {
            IReadonlyCardsHolder cards = CardsHolder;
            if (cards == null)
            {
                return false;
            }
            foreach (CardModel card in cards.GetCardsByName(name))
            {
                // A card with the same name but a different enhancement type does not count.
                if (card.EnhancementCardType == cardType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputes the card capacities and the health and shell limits with the buffs now
        /// applying to the starbase.
        /// </summary>
        public void RefreshStarbaseBuffs()
        {
            // An info built without a starbase has nothing to buff.
            if (_starbase == null)
            {
                return;
            }
            // Capacities are recomputed first, before the buffable limits.
            HangarController.SetStarbaseImprovementsCapacity(BaseId, this);
            // Both the base and the lord predicates take BaseId cast to int; the shell limit gets
            // its own copy of the collection so the two buffables do not share one.
            PredicatesCollection predicates = new PredicatesCollection().AddBaseId((int)BaseId).AddLordId((int)BaseId)
                .AddLordType(type).AddShipType(ShipType.STARBASE);
            SetBuffables(new BuffableInt(0, HealthLimitKey, PlayerId, predicates),
                new BuffableInt(0, WeaponLimitKey, PlayerId, predicates.Copy()));
            // After the buffs are set, current health is reset to the new health limit.
            currentHealth = healthLimit;
        }
    }
}
