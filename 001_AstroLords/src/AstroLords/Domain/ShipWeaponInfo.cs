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

        public CommandData ToCommandData()
        {
            var data = new CommandData();
            data.SetInt("slotId", slotIndex);
            data.SetInt("type", (int)type);
            data.SetInt("quantity", quantity);
            return data;
        }
    }
}
