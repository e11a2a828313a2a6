using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>
    /// A lot on a market: {"id", "type" (entity number or name), "quantity", "price" (per unit)}.
    /// totalPrice is kept with it and follows the quantity where callers recount it.
    /// </summary>
    public class BaseTradeLotInfo
    {
        public readonly long id;
        public readonly EntityType type;
        public readonly double price;
        public long quantity;
        public int totalPrice;

        public BaseTradeLotInfo(long id, double price, long quantity, EntityType type)
        {
            this.id = id;
            this.price = price;
            this.quantity = quantity;
            this.type = type;
            totalPrice = Mathf.RoundToInt((float)(price * quantity));
        }

        public BaseTradeLotInfo(CommandData data)
            : this(data.ContainsKey("id") ? data.GetLong("id") : data.GetLong("lotId"),
                   data.GetFloat("price", 0), data.GetLong("quantity", 0), ReadType(data))
        {
        }

        private static EntityType ReadType(CommandData data)
        {
            object type = data.GetRawValue("type");
            var name = type as string;
            return name != null ? Entity.NameToEntityType(name) : (EntityType)data.GetInt("type");
        }

        /// <summary>Whether the lot is exactly of the class T, not of a class derived from it.</summary>
        public bool Is<T>() where T : BaseTradeLotInfo
        {
            return GetType() == typeof(T);
        }
    }
}
