using Astrolords.Datatypes;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>
    /// One purchase made by an auto-purchase slot: {"slotId", "baseId", "type" (entity number or
    /// name), "quantity", "lastBuyerUserName" (the seller)}.
    /// </summary>
    public class AutoPurchaseNotificationData : Notification
    {
        public readonly int slotId;
        public readonly long baseId;
        public readonly EntityType type;
        public readonly int Quantity;
        public readonly string lastBuyerUserName;

        public AutoPurchaseNotificationData(CommandData data) : base(data)
        {
            slotId = data.GetInt("slotId");
            baseId = data.GetLong("baseId");
            object rawType = data.GetRawValue("type");
            var typeName = rawType as string;
            type = typeName != null ? Entity.NameToEntityType(typeName) : (EntityType)data.GetInt("type");
            Quantity = data.GetInt("quantity");
            lastBuyerUserName = data.GetString("lastBuyerUserName", string.Empty);
        }
    }
}
