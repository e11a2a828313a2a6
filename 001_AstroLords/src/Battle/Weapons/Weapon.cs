/*
 * Models weapons built from server command data and the slot layout that holds them. Weapon keeps
 * type, ammo, rounds per shot, an optional id and a slot index, with -1 meaning unset, and reads
 * cooldown and energy cost from BattleConfig by type. WeaponManager maps slot indexes to the
 * weapons that are dressed in a slot, built from raw data or from Weapon objects, and answers
 * lookups by slot, type or id.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using System.Linq;
using UnityEngine;

namespace Battle.Weapons
{
    public class Weapon
    {
        public event System.Action used;

        /// <summary>
        /// Runs lazily as the result is enumerated; null entries are logged and skipped.
        /// </summary>
        public static IEnumerable<Weapon> Deserialize(System.Collections.ArrayList data)
        {
            foreach (CommandData commandData in data)
            {
                if (commandData == null)
                {
                    Debug.LogError("weapon cannot be null");
                    continue;
                }
                yield return new Weapon(commandData);
            }
        }

        /// <summary>
        /// Copies type, ammo and rounds per shot only, so the copy keeps id -1 and slot -1.
        /// </summary>
        public Weapon(Weapon weapon)
        {
            _type = weapon.Type;
            _ammo = weapon.Ammo;
            RoundsPerShot = weapon.RoundsPerShot;
        }

        public Weapon(CommandData data)
        {
            // Id and slot index are optional and stay -1 when absent; quantity, type and bullets
            // are read without a key check.
            if (data.ContainsKey("id"))
            {
                _id = data.GetInt("id");
            }
            if (data.ContainsKey("slotIndex"))
            {
                _slotIndex = data.GetInt("slotIndex");
            }
            _ammo = data.GetInt("quantity");
            _type = (EntityType) data.GetInt("type");
            RoundsPerShot = data.GetInt("bullets");
        }

        public int RoundsPerShot { get; private set; }
        
        private int _slotIndex = -1;
        public int SlotIndex
        {
            get { return _slotIndex; }
        }

        readonly int _id = -1;
        private EntityType _type = EntityType.None;

        public EntityType Type
        {
            get { return _type; }
        }

        private int _ammo = -1;

        public int Ammo
        {
            get { return _ammo; }
            set
            {
                if (value < 0)
                    throw new System.ArgumentException("value");
                _ammo = value;
            }
        }

        public int Id
        {
            get { return _id; }
        }

        public string SpriteName
        {
            get
            {
                return _type == EntityType.None ? "activeweapon" : _type.ToString();
            }
        }

        /// <summary>
        /// Takes over type, ammo and rounds per shot but keeps this object's id and slot.
        /// </summary>
        public void Set(Weapon weapon)
        {
            _type = weapon.Type;
            _ammo = weapon.Ammo;
            RoundsPerShot = weapon.RoundsPerShot;
        }

        /// <summary>
        /// Exchanges contents between two weapons while each keeps its own slot and id; the
        /// temporary copy holds this weapon's old values during the exchange.
        /// </summary>
        public void Swap(Weapon weapon)
        {
            Weapon temp = new Weapon(this);
            Set(weapon);
            weapon.Set(temp);
        }

        /// <summary>
        /// Writes only type and slot index.
        /// </summary>
        public CommandData Serialize()
        {
            CommandData data = new CommandData();

            data.SetInt("type", (int)_type);
            data.SetInt("slotIndex", SlotIndex);

            return data;
        }

        public bool IsInUse()
        {
            return SlotIndex != -1;
        }

        public void Undress()
        {
            _slotIndex = -1;
        }

        public void Dress(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= WeaponManager.SlotsCount)
                throw new System.IndexOutOfRangeException("slotIndex");
            _slotIndex = slotIndex;
        }

        /// <summary>
        /// An ammo count of -1 is never changed. The default of -1 for shells means one shot: ammo
        /// 10 with RoundsPerShot 3 becomes 7; otherwise the given number is taken off.
        /// </summary>
        public void SubtractAmmo(int shells = -1)
        {
            if (_ammo == -1) return;
            if (shells == -1)
            {
                _ammo -= RoundsPerShot;
            }
            else
            {
                _ammo -= shells;
            }
        }

        public long CooldownEnd { get; private set; }

        /// <summary>
        /// Fires used before recording the end time, which is serverTime plus the configured
        /// cooldown.
        /// </summary>
        public void StartCooldown(long serverTime)
        {
            if (used != null) used();
            CooldownEnd = serverTime + Cooldown;
        }

        /// <summary>
        /// Without a battle config or a weapon entry, logs and returns int.MaxValue as the cost.
        /// </summary>
        public int EnergyCost
        {
            get
            {
                BattleConfig battleConfig = BattleConfig.Instance;
                if (battleConfig == null)
                {
                    Debug.Log("EnergyCost cant be found for " + _type);
                    return int.MaxValue;
                }
                var weaponConfig = battleConfig.GetWeaponBattleConfig(_type);
                if (weaponConfig == null)
                {
                    Debug.Log("EnergyCost cant be found for " + _type);
                    return int.MaxValue;
                }
                return weaponConfig.EnergyRequirement;
            }
        }

        public WeaponBattleConfig Config
        {
            get { return BattleConfig.Instance.GetWeaponBattleConfig(_type); }
        }

        /// <summary>
        /// Returns long.MaxValue when the type has no weapon config.
        /// </summary>
        public long Cooldown
        {
            get
            {
                BattleConfig battleConfig = BattleConfig.Instance;
                var weaponConfig = battleConfig.GetWeaponBattleConfig(_type);
                if (weaponConfig != null)
                {
                    return weaponConfig.Cooldown;
                }
                return long.MaxValue;
            }
        }
    }

    public class WeaponManager
    {
        /// <summary>
        /// Valid slot indexes run from 0 to 11; Dress enforces this.
        /// </summary>
        public const int SlotsCount = 12;

        private Dictionary<int, Weapon> _weapons = new Dictionary<int, Weapon>();

        /// <summary>
        /// A null list logs and leaves the map empty; a null entry throws. Only entries with a slot
        /// index are kept, and a later entry for the same slot replaces an earlier one.
        /// </summary>
        public WeaponManager(System.Collections.ArrayList weaponsData)
        {
            if(weaponsData == null)
            {
                Debug.LogError("no devices received from server!");
                return;
            }

            foreach(CommandData data in weaponsData)
            {
                if (data == null)
                    throw new System.ArgumentNullException("weapon");
                var weapon = new Weapon(data);
                if (weapon.IsInUse())
                {
                    if (!_weapons.ContainsKey(weapon.SlotIndex))
                        _weapons.Add(weapon.SlotIndex, weapon);
                    else
                        _weapons[weapon.SlotIndex] = weapon;
                }
            }
        }

        public WeaponManager(IEnumerable<Weapon> weapons)
        {
            SetWeapons(weapons);
        }

        public Dictionary<int, Weapon> Weapons
        {
            get { return _weapons; }
        }

        /// <summary>
        /// Builds a new map and re-dresses each in-use weapon at its own slot; weapons with slot -1
        /// are dropped.
        /// </summary>
        public void SetWeapons(IEnumerable<Weapon> allWeapons)
        {
            _weapons = new Dictionary<int, Weapon>();
            foreach (var weapon in allWeapons.Where(w => w.IsInUse()))
            {
                SetWeapon(weapon.SlotIndex, weapon);
            }
        }

        /// <summary>
        /// A slot counts as empty when it is missing, null or has zero ammo; ammo -1 counts as
        /// filled.
        /// </summary>
        public bool IsEmptySlot(int slotId)
        {
            if (_weapons == null) return true;
            if (!_weapons.ContainsKey(slotId)) return true;
            if (_weapons[slotId] == null) return true;
            if (_weapons[slotId].Ammo == 0) return true;
            return false;
        }

        /// <summary>
        /// Stores the weapon, then sets its slot index to match the key.
        /// </summary>
        public void SetWeapon(int index, Weapon weapon)
        {
            if (!_weapons.ContainsKey(index))
                _weapons.Add(index, weapon);
            else
                _weapons[index] = weapon;

            weapon.Dress(index);
        }

        /// <summary>
        /// Returns null for a missing slot rather than throwing.
        /// </summary>
        public Weapon this[int index]
        {
            get
            {
                if (!_weapons.ContainsKey(index)) return null;
                return _weapons[index];
            }
        }

        /// <summary>
        /// Returns the first match in the map's enumeration order, or null.
        /// </summary>
        public Weapon GetWeapon(EntityType type)
        {
            foreach (Weapon weapon in _weapons.Values)
            {
                if (weapon != null && weapon.Type == type)
                {
                    return weapon;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the type lookup, a missing id throws KeyNotFoundException.
        /// </summary>
        public Weapon GetWeapon(int weaponId)
        {
            foreach (Weapon weapon in _weapons.Values)
            {
                if (weapon != null && weapon.Id == weaponId)
                {
                    return weapon;
                }
            }
            throw new System.Collections.Generic.KeyNotFoundException(string.Format("Cannot find weapon with id: {0}", weaponId));
        }
    }
}
