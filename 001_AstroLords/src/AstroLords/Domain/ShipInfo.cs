/*
 * A lord's ship as the hangar shows it: its type, the minibots aboard and the shells in its weapon
 * slots. The limits are given by ShipModel.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;

namespace AstroLords.Domain
{
    [Serializable]
    public class ShipInfo : Observable
    {
        protected ShipType _shipType;
        protected int _minibotCurrent;
        protected List<ShipWeaponInfo> _weapons = new List<ShipWeaponInfo>();

        public ShipType shipType
        {
            get { return _shipType; }
        }

        public int minibotCurrent
        {
            get { return _minibotCurrent; }
        }

        public int getMinibotCurrent
        {
            get { return _minibotCurrent; }
        }

        public List<ShipWeaponInfo> weapons
        {
            get { return _weapons; }
        }

        public virtual int minibotLimit
        {
            get { return 0; }
        }

        public virtual int minibotOverlimit
        {
            get { return 0; }
        }

        public virtual int weaponLimit
        {
            get { return 0; }
        }

        public int getMinibotLimit
        {
            get { return minibotLimit; }
        }

        /// <summary>
        /// The shells in the slot; an empty slot gives an entry of type None and quantity 0.
        /// </summary>
        public ShipWeaponInfo GetWeapon(int slotIndex)
        {
            foreach (ShipWeaponInfo weapon in _weapons)
            {
                if (weapon.slotIndex == slotIndex)
                {
                    return weapon;
                }
            }
            return new ShipWeaponInfo(EntityType.None, slotIndex, 0);
        }

        public int GetWeaponQuantity(int slotIndex)
        {
            return GetWeapon(slotIndex).quantity;
        }

        public int getCurrentWeaponsCount
        {
            get
            {
                int count = 0;
                foreach (ShipWeaponInfo weapon in _weapons)
                {
                    count += weapon.quantity;
                }
                return count;
            }
        }

        /// <summary>
        /// Whether fewer shells are loaded than the configured share of the weapon limit.
        /// </summary>
        public bool WeaponNotLoadedWarning
        {
            get
            {
                float share = ConfigGeneralVisualization.Instance == null ? 0f : ConfigGeneralVisualization.Instance.WeaponNotLoadedWarningPercent;
                return getCurrentWeaponsCount < weaponLimit * share;
            }
        }
    }
}
