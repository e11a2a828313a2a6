/*
 * Wraps a card model as an identifiable lot whose name, id, type, duration and in-use flag are
 * read live from the card, not from values stored at construction. Contracts report their own
 * duration, other durable cards theirs, and any other card -1.
 */
using AstroLords.Cards;

namespace AstroLords.Shop {
/**
 * Lot for cards which need to hold link to card model and are short-lived
 */
public class ShopCardLot : ShopIdentifiableLot
{
	private CardModel _card;

	public ShopCardLot(CardModel card, bool isInShop) 
	: base(card.id, card.EnhancementCardType, card.name, card.Duration, isInShop) {
		_card = card;
		// The base constructor already called the virtual InitBuffable while _card was still null,
		// so the override skipped it; this second call builds the prices once the card is set.
		InitBuffable();
	}

	#region Properties

	public CardModel Card {
		get {
			return _card;
		}
	}

	public override string Name {
		get {
			return _card != null ? _card.name : string.Empty;
		}
	}

	public override long RemainingDuration {
		get {
			var contract = _card as ContractModel;
			if (contract != null)
				return contract.Duration;

			var durableCard = DurableCard;
			return durableCard != null ? durableCard.Duration : -1L;
		}
	}

	DurableCardModel DurableCard { get { return _card as DurableCardModel; } }

	public override bool InUse {
		get {
			if (DurableCard == null)
				return false;

			return DurableCard.IsInUse;
		}
	}

	public override long Id {
		get {
			return _card != null ? _card.id : -1;
		}
	}

	public override EntityType Type {
		get {
			return _card != null ? _card.EnhancementCardType : EntityType.None;
		}
	}

	#endregion

	protected override void InitBuffable() {
		if(_card != null) {
			base.InitBuffable();
		}
	}
}
}
