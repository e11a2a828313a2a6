/*
 * A surprise card lot with id -1, a fixed name and duration -1.
 */
namespace AstroLords.Shop
{
    public class ShopSurprizeLot: ShopIdentifiableLot
    {
        public ShopSurprizeLot(bool isInShop) : base(-1, EntityType.Surprise, "SurprizeCardName", isInShop) {}
    }
}
