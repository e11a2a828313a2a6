/*
 * A quest card lot, whose duration comes out as -1 by type.
 */
namespace AstroLords.Shop {
	public class ShopQuestLot: ShopIdentifiableLot {
		public ShopQuestLot(int id, string name, bool isInShop): base(id, EntityType.QuestCard, name, isInShop) {}
	}
}
