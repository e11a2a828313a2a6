/*
 * The starbase building of a base: its on/off switch, its cannon and radar slots, the cards set on
 * it, and the radar picture of the cloud around the base. Health and shell limits are buffables of
 * the starbase as a ship of type STARBASE; card capacities come from the cards holder.
 */
using System.Collections.Generic;
using Assets.Scripts.Datatypes;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Observers;
using Astrolords.Datatypes;

namespace AstroLords.Base.Buildings
{
    /// <summary>
    /// Registers itself as an observer of its switch, of every cannon and radar model and of its
    /// cards holder in the constructor. Destroy removes the same registrations, and UpdateEquipment
    /// moves them from replaced items to their clones, so a new observed part needs handling in all
    /// three places.
    /// </summary>
    internal class StarbaseModel : BuildingModel, IReadonlyStarbaseModel
    {
        /// <summary>
        /// Key of the buffable that WeaponLimit reads, starting from a base value of 0.
        /// </summary>
        public const string WeaponLimitKey = "WEAPON_LIMIT";

        private readonly StarbaseSwitch _switch;
        private readonly List<StarbaseCannonModel> _cannons;
        private readonly List<StarbaseRadarModel> _radars;
        private readonly CardsHolder _cards;
        private CommandData _radarData;
        private RadarModel _radarContents;

        public StarbaseModel(long id, long baseId, long playerId, EntityType buildingType, HexCoo[] positions, int level,
            ProcessType currentProcessType, ConveyorModel currProcessConveyor, StarbaseSwitch starbaseSwitch,
            List<StarbaseCannonModel> cannons, List<StarbaseRadarModel> radars, CardsHolder cards)
            : base(id, baseId, playerId, buildingType, positions, level, currentProcessType, currProcessConveyor)
        {
            _switch = starbaseSwitch;
            _cannons = cannons;
            _radars = radars;
            _cards = cards;
            // Each registration made here is undone in Destroy; UpdateEquipment later re-registers
            // on cloned cannons and radars, but the switch and cards holder stay the same objects
            // for the model's whole life.
            _switch.AddObserver(this);
            foreach (StarbaseCannonModel cannon in _cannons)
            {
                cannon.AddObserver(this);
            }
            foreach (StarbaseRadarModel radar in _radars)
            {
                radar.AddObserver(this);
            }
            _cards.AddObserver(this);
        }

        public static bool IsStarbase(EntityType type)
        {
            // The plain and the premium starbase types both count as a starbase.
            return type == EntityType.Starbase || type == EntityType.StarbasePremium;
        }

        public IReadonlyCardsHolder CardsHolder
        {
            get { return _cards; }
        }

        public IReadonlyStarbaseSwitch Switch
        {
            get { return _switch; }
        }

        public bool Enabled
        {
            get { return _switch.Enabled; }
        }

        public ShipType ShipType
        {
            get { return ShipType.STARBASE; }
        }

        #region Equipment

        public IEnumerable<IReadonlyStarbaseCannonModel> Cannons
        {
            get
            {
                foreach (StarbaseCannonModel cannon in _cannons)
                {
                    yield return cannon;
                }
            }
        }

        /// <summary>
        /// Yields only slots whose accessibleLevel is at or below the building level. For example,
        /// at level 2 a slot with accessibleLevel 3 is left out here but still yielded by Cannons.
        /// </summary>
        public IEnumerable<IReadonlyStarbaseCannonModel> ExistingCannons
        {
            get
            {
                foreach (StarbaseCannonModel cannon in _cannons)
                {
                    if (cannon.accessibleLevel <= Level)
                    {
                        yield return cannon;
                    }
                }
            }
        }

        public IEnumerable<IReadonlyStarbaseRadarModel> Radars
        {
            get
            {
                foreach (StarbaseRadarModel radar in _radars)
                {
                    yield return radar;
                }
            }
        }

        public IEnumerable<IReadonlyStarbaseRadarModel> ExistingRadars
        {
            get
            {
                foreach (StarbaseRadarModel radar in _radars)
                {
                    if (radar.accessibleLevel <= Level)
                    {
                        yield return radar;
                    }
                }
            }
        }

        /// <summary>
        /// Any out-of-range index, negative ones included, gives null instead of throwing.
        /// </summary>
        public IReadonlyStarbaseCannonModel GetCannonByIndex(int ind)
        {
            return ind >= 0 && ind < _cannons.Count ? _cannons[ind] : null;
        }

        public IReadonlyStarbaseRadarModel GetRadarByIndex(int ind)
        {
            return ind >= 0 && ind < _radars.Count ? _radars[ind] : null;
        }

        public int CannonsCount
        {
            get { return _cannons.Count; }
        }

        public int RadarsCount
        {
            get { return _radars.Count; }
        }

        /// <summary>
        /// Existing counts include broken items; the Working counts below skip them. Both look only
        /// at slots open at the current level.
        /// </summary>
        public int ExistingCannonsCount
        {
            get { return Count(ExistingCannons, false); }
        }

        public int ExistingRadarsCount
        {
            get { return Count(ExistingRadars, false); }
        }

        public int WorkingCannonsCount
        {
            get { return Count(ExistingCannons, true); }
        }

        public int WorkingRadarsCount
        {
            get { return Count(ExistingRadars, true); }
        }

        /// <summary>
        /// With onlyWorking false every item counts; with true, broken ones are skipped. For
        /// example, three existing radars with one broken give 3 and 2.
        /// </summary>
        private static int Count<T>(IEnumerable<T> equipment, bool onlyWorking) where T : IReadonlyStarbaseEquipmentModel
        {
            int count = 0;
            foreach (T item in equipment)
            {
                if (!onlyWorking || !item.broken)
                {
                    count++;
                }
            }
            return count;
        }

        public int ShellsCount
        {
            get
            {
                // Sums quantity over every cannon slot, including slots above the current level
                // and broken ones.
                int count = 0;
                foreach (StarbaseCannonModel cannon in _cannons)
                {
                    count += cannon.quantity;
                }
                return count;
            }
        }

        #endregion

        #region Limits

        public int OfficersCapacity
        {
            // The cards holder holds these capacities; the deserializer sets them from each
            // group's "capacity" value.
            get { return _cards.OfficersCapacity; }
        }

        public int ImprovesCapacity
        {
            get { return _cards.ImprovesCapacity; }
        }

        public int ArtefactsCapacity
        {
            get { return _cards.ArtifactsCapacity; }
        }

        private PredicatesCollection ShipPredicates
        {
            get
            {
                // A new collection is built on each read. It binds the buffable to this base, the
                // building type and the STARBASE ship type.
                return new PredicatesCollection().AddBaseId((int)BaseId).AddLordId((int)BaseId).AddLordType(BuildingType).AddShipType(ShipType.STARBASE);
            }
        }

        public int WeaponLimit
        {
            // WeaponLimit and HealthLimit both start from 0, so their whole value comes from buffs
            // that match ShipPredicates.
            get { return BuffedValue(WeaponLimitKey); }
        }

        public int HealthLimit
        {
            get { return BuffedValue(PredicateContainerManager.HealthLimit); }
        }

        private int BuffedValue(string key)
        {
            // Every call builds a fresh buffable, reads it once and destroys it, so the value
            // reflects the buffs in force at the moment of the call.
            var buffable = new BuffableInt(0, key, PlayerId, ShipPredicates);
            int value = buffable.Value;
            buffable.Destroy();
            return value;
        }

        /// <summary>
        /// The radius of the best working radar, 0 while the starbase is off.
        /// </summary>
        public int RadarRadius
        {
            get
            {
                // While the starbase is off, the method returns 0 without building a buffable.
                if (!Enabled)
                {
                    return 0;
                }
                // Takes the largest radarRadius among existing unbroken radars. For example, radii
                // 40 and 60 with the 60 one broken give 40. With no working radar the base value
                // stays 0, and buffs may still raise it.
                float radius = 0;
                foreach (IReadonlyStarbaseRadarModel radar in ExistingRadars)
                {
                    if (!radar.broken && radar.radarRadius > radius)
                    {
                        radius = radar.radarRadius;
                    }
                }
                // The cast drops any fraction, so 40.7 becomes 40 before buffs apply. These
                // predicates bind only the base id, unlike ShipPredicates.
                var buffable = new BuffableInt((int)radius, PredicateContainerManager.StarbaseRadarRange, PlayerId,
                    new PredicatesCollection().AddBaseId((int)BaseId));
                int value = buffable.Value;
                buffable.Destroy();
                return value;
            }
        }

        #endregion

        #region Radar

        public CommandData RadarData2
        {
            get { return _radarData; }
        }

        public RadarModel RadarContents
        {
            get { return _radarContents; }
        }

        public bool RadarCanBeShown
        {
            // Showing the radar needs three things at once: a stored radar picture, the switch on,
            // and at least one existing unbroken radar.
            get { return _radarContents != null && Enabled && WorkingRadarsCount > 0; }
        }

        /// <summary>
        /// Keeps the radar picture last received for the base.
        /// </summary>
        public void SetRadar(CommandData radarData, RadarModel radarContents)
        {
            // The data and the contents are stored as a pair; UpdateFrom and Clone also copy them
            // together.
            _radarData = radarData;
            _radarContents = radarContents;
            NotifyObservers();
        }

        #endregion

        #region Changes

        public void CompleteSwitch()
        {
            // Complete does nothing unless a switch is under way, yet BuffsController is told of
            // the building change in either case.
            _switch.Complete();
            BuffsController.OnBuildingChanged(PlayerId, Id);
        }

        public void AddCard(CardModel card, long serverTick)
        {
            // A card whose id is already held is ignored, so a repeated add neither duplicates it
            // nor re-marks it as in use.
            if (_cards.GetCard(card.id) != null)
            {
                return;
            }
            _cards.Add(card);
            // Only durable cards track use; they are marked in use from the given server tick.
            DurableCardModel durableCard = card as DurableCardModel;
            if (durableCard != null)
            {
                durableCard.SetInUse(serverTick);
            }
            NotifyObservers();
        }

        public void RemoveCard(long cardId, long serverTick)
        {
            // An unknown id returns without any change or notification.
            CardModel card = _cards.GetCard(cardId);
            if (card == null)
            {
                return;
            }
            // A durable card is marked not in use at the given tick before it leaves the holder.
            DurableCardModel durableCard = card as DurableCardModel;
            if (durableCard != null)
            {
                durableCard.SetNotInUse(serverTick);
            }
            _cards.Remove(cardId);
            NotifyObservers();
        }

        public List<BuffConfigAndDescriptorPair> CalcBuffsFromStarbase()
        {
            // Produces one pair per buff config of each card on the starbase. Each pair's
            // descriptor carries the card's type, name and id and the name of this building type.
            // An empty holder gives an empty list.
            var buffs = new List<BuffConfigAndDescriptorPair>();
            foreach (CardModel card in _cards)
            {
                foreach (BuffConfig config in card.config.BuffsConfig)
                {
                    buffs.Add(new BuffConfigAndDescriptorPair(config,
                        new CardDescriptor(card.EnhancementCardType, card.name, Entity.EntityTypeToName(BuildingType), card.id)));
                }
            }
            return buffs;
        }

        public override void UpdateFrom(BuildingModel buildingModel)
        {
            // Starbase parts are copied only from another StarbaseModel; any other BuildingModel
            // still reaches base.UpdateFrom below.
            StarbaseModel starbase = buildingModel as StarbaseModel;
            if (starbase != null)
            {
                _switch.UpdateFrom(starbase._switch);
                UpdateEquipment(_cannons, starbase._cannons);
                UpdateEquipment(_radars, starbase._radars);
                _cards.UpdateFrom(starbase._cards);
                // A radar picture in the incoming model replaces the stored one. A null picture
                // keeps the current one, so an update without radar data does not erase what is
                // shown.
                if (starbase._radarContents != null)
                {
                    _radarData = starbase._radarData;
                    _radarContents = starbase._radarContents;
                }
            }
            // The building's common state is updated after the starbase parts.
            base.UpdateFrom(buildingModel);
        }

        private void UpdateEquipment<T>(List<T> own, List<T> other) where T : StarbaseEquipmentModel
        {
            // Unregisters from the old items and fills the list with clones of the other list's
            // items, each observed by this model. The other model's items are neither shared nor
            // observed, so later changes to them do not reach this one.
            foreach (T item in own)
            {
                item.RemoveObserver(this);
            }
            own.Clear();
            foreach (T item in other)
            {
                // The cast relies on Clone returning the item's own concrete type.
                T clone = (T)item.Clone();
                clone.AddObserver(this);
                own.Add(clone);
            }
        }

        public override BuildingModel Clone()
        {
            // Cannons, radars, the switch and the cards are copied into new objects, the cards
            // through UpdateFrom on an empty holder. The radar data and contents are assigned
            // below, not cloned.
            var cannons = new List<StarbaseCannonModel>();
            foreach (StarbaseCannonModel cannon in _cannons)
            {
                cannons.Add((StarbaseCannonModel)cannon.Clone());
            }
            var radars = new List<StarbaseRadarModel>();
            foreach (StarbaseRadarModel radar in _radars)
            {
                radars.Add((StarbaseRadarModel)radar.Clone());
            }
            var cards = new CardsHolder();
            cards.UpdateFrom(_cards);
            // The conveyor is cloned when present; null stays null.
            ConveyorModel conveyor = CurrProcessConveyor == null ? null : ((ConveyorModel)CurrProcessConveyor).Clone();
            // The constructor makes the clone observe its own new switch, equipment and cards, not
            // this model's.
            var clone = new StarbaseModel(Id, BaseId, PlayerId, BuildingType, Positions, Level, CurrentProcessType, conveyor,
                _switch.Clone(), cannons, radars, cards);
            clone._radarData = _radarData;
            clone._radarContents = _radarContents;
            return clone;
        }

        public override void Destroy()
        {
            // Undoes each registration made in the constructor before the base class cleans up.
            _switch.RemoveObserver(this);
            _cards.RemoveObserver(this);
            foreach (StarbaseCannonModel cannon in _cannons)
            {
                cannon.RemoveObserver(this);
            }
            foreach (StarbaseRadarModel radar in _radars)
            {
                radar.RemoveObserver(this);
            }
            base.Destroy();
        }

        #endregion

        public override string ToString()
        {
            // Counts every slot, not only the existing ones, plus the number of cards held.
            return base.ToString() + string.Format("; [StarbaseModel: Enabled={0}, Cannons={1}, Radars={2}, Cards={3}]",
                Enabled, _cannons.Count, _radars.Count, _cards.Count);
        }
    }
}
