/*
 * A card (officer, improve, artifact, ...) as the source of a buff: the card's title, and the lord
 * or starbase that carries it as its owner.
 */
using AstroLords.Buffs;

namespace AstroLords.Domain.Account
{
    public class CardDescriptor : BuffableDescriptor
    {
        public readonly string CardName;
        public readonly string OwnerName;
        public readonly long CardId;

        public CardDescriptor(EntityType cardType, string cardName, string ownerName, long cardId)
            : base(cardType)
        {
            CardName = cardName;
            OwnerName = ownerName;
            CardId = cardId;
        }

        public override string localizedName
        {
            get { return AstroLords.Shop.ShopIdentifiableLot.GetLocalizedName(descriptorType, CardName); }
        }

        public override string secondLocalizedName
        {
            get { return OwnerName ?? string.Empty; }
        }

        public override bool Equals(object obj)
        {
            CardDescriptor other = obj as CardDescriptor;
            return other != null && other.CardId == CardId && other.descriptorType == descriptorType;
        }

        public override int GetHashCode()
        {
            return CardId.GetHashCode() ^ (int)descriptorType;
        }
    }
}
