/*
 * Shows the current player's boss cards in a popup and starts a battle from the one picked.
 * OnEnable fills the card holder with the player's cards filtered to the Boss entity type.
 * Pressing a lot creates a battle for that boss card; on success the popup closes and the battle
 * lobby opens.
 */
using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Shop;
using UnityEngine;

public class BossesInventoryWindow : MonoBehaviour
{
	[SerializeField] CardHolderView _cards;

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	void OnEnable()
	{
		_cards.SetCardsHolder(PlayerModel.CurrPlayer.Cards, new CardFilter(new List<EntityType> { EntityType.Boss }, (StatisticsConfigInfo)null), false, null, true,
			pressedLot =>
		{
			if (pressedLot == null)
			{
				return;
			}
			var shopCardLot = pressedLot as ShopCardLot;
			var card = shopCardLot.Card as BossCardModel;
			ArenaController.CreateBattle(card, success =>
			{
				if (!success)
				{
					return;
				}
				PopUpController.Instance.closePopup();
				BattleLobbyView.ShowFromPresetBattle();
			});
		});
	}

	public void SlotClick(BossCardModel info)
	{
		// SlotClick takes the same path as a pressed lot, but shows a waiting timer that the
		// create-battle callback hides before checking success.
		ArenaController.CreateBattle(info, success => ResponceForCreateBattleFromCard(success, info.id));
		WaitingTimerPopup.Show();
	}

	private void ResponceForCreateBattleFromCard(bool success, long cardId)
	{
		WaitingTimerPopup.Hide();
		if (!success)
		{
			return;
		}
		OnClosePressed();
		BattleLobbyView.ShowFromPresetBattle();
	}
	
}
