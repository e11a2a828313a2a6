/*
 * The shells loaded in one weapon slot of a ship: {"slotId", "type", "quantity"}.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    [Serializable]
    public class ShipWeaponInfo : BaseWeaponInfo
    {
        public readonly int slotIndex;

        public ShipWeaponInfo(EntityType type, int slotIndex, int quantity)
            : base(quantity, type)
        {
            this.slotIndex = slotIndex;
        }

        public ShipWeaponInfo(CommandData data)
            : base(data)
        {
            slotIndex = data.GetInt("slotId");
        }
    }
}
