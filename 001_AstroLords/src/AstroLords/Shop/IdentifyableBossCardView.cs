/*
 * Fills a boss-card display from a shop lot. It shows the view, asserts that the lot's card is a
 * BossCardModel, and writes the card's level and tritium values into two labels.
 */
using AstroLords.Cards;
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.Shop
{
	public class IdentifyableBossCardView : MonoBehaviour
	{
		[SerializeField]
		private UILabel _level;
		[SerializeField]
		private UILabel _tritiumCount;
		
		private BossCardModel _bossCard;
		
		public void Init(ShopCardLot bossCardLot)
		{
			base.gameObject.SetActive(true);
			_bossCard = (bossCardLot.Card as BossCardModel);
			AppUtils.Assert(_bossCard != null, "Card lot should hold boss card");
			// The localized "LEVEL" word sits inside NGUI color markup, so level 5 shows as the
			// tinted word followed by " 5".
			_level.text = string.Format("[FFB300]{0}[-] {1}", AstroLordsLocalization.getValue("LEVEL"), _bossCard.level);
			_tritiumCount.text = " " + _bossCard.tritium;
		}
	}
}
