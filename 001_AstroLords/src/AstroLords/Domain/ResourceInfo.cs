namespace AstroLords.Domain
{
    /// <summary>A count of one entity type that a command spends or moves.</summary>
    public class ResourceInfo
    {
        public readonly EntityType type;

        public ResourceInfo(EntityType type, int quantity)
        {
            this.type = type;
            this.quantity = quantity;
        }

        public int quantity { get; private set; }

        public void SetQuantity(int quantity)
        {
            this.quantity = quantity;
        }
    }
}
