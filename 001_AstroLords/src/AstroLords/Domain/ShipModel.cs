/*
 * A lord's ship, from the lord's "ship" data: {"type" (ShipType number), "minibots",
 * "weapons": [ShipWeaponInfo data], "weaponPreset": [ShipWeaponInfo data]}. Its limits and battle
 * values are buffables of the ship (base, lord, lord type and ship type): HEALTH_LIMIT (minibots),
 * HEALTH_OVERLIMIT, WEAPON_LIMIT, ENERGY_LIMIT, ENERGY_RESTORE_SPEED, SHIELD, RESISTANCE and
 * SHIELD_RESISTANCE (damage factors, 1 when unbuffed), RAM_DAMAGE and DRONE_LIMIT. Once
 * SetCustomBuffs was called, only the buffs given there count.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;

namespace AstroLords.Domain
{
    [Serializable]
    public class ShipModel : ShipInfo
    {
        /// <summary>
        /// Each getter below reads the buffable of its key, starting from the base value it passes:
        /// 0 for the counts and limits, 1 for the two damage factors.
        /// </summary>
        public const string HealthLimitKey = "HEALTH_LIMIT";
        public const string HealthOverlimitKey = "HEALTH_OVERLIMIT";
        public const string WeaponLimitKey = "WEAPON_LIMIT";
        public const string EnergyLimitKey = "ENERGY_LIMIT";
        public const string EnergyRestoringSpeedKey = "ENERGY_RESTORE_SPEED";
        public const string ShieldKey = "SHIELD";
        public const string ResistanceKey = "RESISTANCE";
        public const string ShieldResistanceKey = "SHIELD_RESISTANCE";
        public const string RamDamageKey = "RAM_DAMAGE";
        public const string DroneLimitKey = "DRONE_LIMIT";

        /// <summary>
        /// The base, lord and lord type feed the predicates that narrow which buffs count for this
        /// ship; _playerId is passed with every buffable.
        /// </summary>
        private long _baseId;
        private long _lordId;
        private long _playerId;
        private EntityType _lordType;
        private List<ShipWeaponInfo> _weaponPreset = new List<ShipWeaponInfo>();
        /// <summary>
        /// Null means the normal buffs apply; once SetCustomBuffs has set it, every buffed getter
        /// is told to use only this list.
        /// </summary>
        private List<Buff> _customBuffs;

        /// <summary>
        /// The minibots the ship has in a battle, which IsLowOnMinibots compares to the limit.
        /// </summary>
        public int _totalMinibotsInShip;

        /// <summary>
        /// A ship with no type: every id is 0 and both weapon lists are empty.
        /// </summary>
        public ShipModel()
        {
            _shipType = ShipType.NONE;
        }

        /// <summary>
        /// Both weapon lists are copied into new lists, so later changes to the caller's lists do
        /// not reach this ship; the entries themselves are not copied. The current and total
        /// minibots both start at minibots.
        /// </summary>
        public ShipModel(ShipType type, long baseId, long lordId, long playerId, EntityType lordType, int minibots,
            List<ShipWeaponInfo> weapons, List<ShipWeaponInfo> weaponPreset)
        {
            _shipType = type;
            _baseId = baseId;
            _lordId = lordId;
            _playerId = playerId;
            _lordType = lordType;
            _minibotCurrent = minibots;
            _totalMinibotsInShip = minibots;
            _weapons = new List<ShipWeaponInfo>(weapons);
            _weaponPreset = new List<ShipWeaponInfo>(weaponPreset);
        }

        /// <summary>
        /// The preset comes from the ship data when it has "weaponPreset", otherwise from the lord
        /// data. For example, ship data {"type": 3, "minibots": 40} with a preset only in the lord
        /// data takes the lord's preset. A missing "type" gives NONE and missing "minibots" gives
        /// 0.
        /// </summary>
        public ShipModel(CommandData shipData, CommandData lordData, long baseId, long lordId, long playerId, EntityType lordType)
            : this(shipData.ContainsKey("type") ? (ShipType)shipData.GetInt("type") : ShipType.NONE, baseId, lordId, playerId, lordType,
                shipData.GetInt("minibots", 0), ReadWeapons(shipData, "weapons"),
                ReadWeapons(shipData.ContainsKey("weaponPreset") ? shipData : lordData, "weaponPreset"))
        {
        }

        /// <summary>
        /// Gives an empty list for null data or a missing key, so the constructor always gets
        /// lists; each array item is cast to CommandData.
        /// </summary>
        private static List<ShipWeaponInfo> ReadWeapons(CommandData data, string key)
        {
            var weapons = new List<ShipWeaponInfo>();
            if (data == null || !data.ContainsKey(key))
            {
                return weapons;
            }
            foreach (object item in data.GetArray(key))
            {
                weapons.Add(new ShipWeaponInfo((CommandData)item));
            }
            return weapons;
        }

        /// <summary>
        /// Besides ShipBase's bosses, every type from ALLOSAURUS to SPINOSAURUS2 inclusive counts,
        /// so this range follows the enum's declared order.
        /// </summary>
        public static bool IsBossOnMinimap(ShipType type)
        {
            return ShipBase.IsBoss(type) || (type >= ShipType.ALLOSAURUS && type <= ShipType.SPINOSAURUS2);
        }

        /// <summary>
        /// A named preset with a visualization entry decides alone; with no preset, no loaded
        /// config or no entry, every type but drones is shown.
        /// </summary>
        public static bool IsShownOnMinimap(ShipType type, string preset)
        {
            if (!string.IsNullOrEmpty(preset) && BattleVisualizationConfig.Instance != null)
            {
                BotPresetVisualization visualization = BattleVisualizationConfig.Instance.GetBotPresetVisualization(preset);
                if (visualization != null)
                {
                    return visualization.ShownOnMinimap;
                }
            }
            return !ShipBase.IsDrone(type);
        }

        #region Buffed values

        /// <summary>
        /// Built anew on each read from the current ship type, so a type change is seen by the next
        /// getter call; the long ids are cast to int.
        /// </summary>
        private PredicatesCollection Predicates
        {
            get
            {
                return new PredicatesCollection().AddBaseId((int)_baseId).AddLordId((int)_lordId).AddLordType(_lordType).AddShipType(_shipType);
            }
        }

        /// <summary>
        /// Each call makes a buffable, applies any custom buffs before reading its value, then
        /// destroys it, so nothing stays alive between reads and every getter works its value out
        /// again.
        /// </summary>
        private int BuffedInt(string key, int baseValue)
        {
            var buffable = new BuffableInt(baseValue, key, _playerId, Predicates);
            ApplyCustomBuffs(buffable);
            int value = buffable.Value;
            buffable.Destroy();
            return value;
        }

        private float BuffedFloat(string key, float baseValue)
        {
            var buffable = new BuffableFloat(baseValue, key, _playerId, Predicates);
            ApplyCustomBuffs(buffable);
            float value = buffable.Value;
            buffable.Destroy();
            return value;
        }

        /// <summary>
        /// Two overloads because BuffableInt and BuffableFloat are separate types; they do the same
        /// thing.
        /// </summary>
        private void ApplyCustomBuffs(BuffableInt buffable)
        {
            if (_customBuffs != null)
            {
                buffable.SetUseOnlyCustomBuffs(true);
                buffable.AddCustomBuffs(_customBuffs);
            }
        }

        private void ApplyCustomBuffs(BuffableFloat buffable)
        {
            if (_customBuffs != null)
            {
                buffable.SetUseOnlyCustomBuffs(true);
                buffable.AddCustomBuffs(_customBuffs);
            }
        }

        public override int minibotLimit
        {
            get { return BuffedInt(HealthLimitKey, 0); }
        }

        public override int minibotOverlimit
        {
            get { return BuffedInt(HealthOverlimitKey, 0); }
        }

        public override int weaponLimit
        {
            get { return BuffedInt(WeaponLimitKey, 0); }
        }

        public int EnergyLimit
        {
            get { return BuffedInt(EnergyLimitKey, 0); }
        }

        public int EnergyRestoringSpeed
        {
            get { return BuffedInt(EnergyRestoringSpeedKey, 0); }
        }

        public int Shield
        {
            get { return BuffedInt(ShieldKey, 0); }
        }

        public float Resistance
        {
            get { return BuffedFloat(ResistanceKey, 1f); }
        }

        public float ShieldResistance
        {
            get { return BuffedFloat(ShieldResistanceKey, 1f); }
        }

        public int RamDamage
        {
            get { return BuffedInt(RamDamageKey, 0); }
        }

        public int DroneLimit
        {
            get { return BuffedInt(DroneLimitKey, 0); }
        }

        /// <summary>
        /// From now on only these buffs make the ship's values.
        /// </summary>
        public void SetCustomBuffs(List<Buff> buffs)
        {
            // The list is copied, so later changes to the caller's list do not reach the ship;
            // observers are told because every buffed value may now differ.
            _customBuffs = new List<Buff>(buffs);
            NotifyObservers();
        }

        #endregion

        #region Changes

        public void ChangeShipType(ShipType type)
        {
            _shipType = type;
            NotifyObservers();
        }

        /// <summary>
        /// Turns the ship into the premium ship of its tier.
        /// </summary>
        public void MakePremium()
        {
            ShipsConfig.ShipConfig config;
            // Nothing changes, and no observer is told, when the ships config is not loaded or has
            // no entry for the current type.
            if (ShipsConfig.Instance != null && ShipsConfig.Instance.Ships.TryGetValue(_shipType, out config))
            {
                ChangeShipType(config.PremiumShipType);
            }
        }

        /// <summary>
        /// Keeps the shells now loaded as the ship's weapon preset.
        /// </summary>
        public void UpdateWeaponPreset()
        {
            // The preset becomes a new list holding the same entries as the loaded weapons; later
            // additions to or removals from either list do not affect the other.
            _weaponPreset = new List<ShipWeaponInfo>(_weapons);
            NotifyObservers();
        }

        public ShipModel Clone()
        {
            // The constructor copies both weapon lists. The total is set afterwards because the
            // constructor sets it to the current minibots. The custom buffs get their own list,
            // and null stays null, so the clone keeps using the normal buffs.
            var clone = new ShipModel(_shipType, _baseId, _lordId, _playerId, _lordType, _minibotCurrent, _weapons, _weaponPreset);
            clone._totalMinibotsInShip = _totalMinibotsInShip;
            clone._customBuffs = _customBuffs == null ? null : new List<Buff>(_customBuffs);
            return clone;
        }

        #endregion

        public override string ToString()
        {
            return string.Format("[ShipModel: type={0}, minibots={1}, weapons={2}]", _shipType, _minibotCurrent, _weapons.Count);
        }
    }
}
