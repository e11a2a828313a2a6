/*
 * Fills a captain's statistics panel: ship view, battle stats, cards on board, buffs, and the
 * go-to-hangar or banish buttons. Show drives everything for the given captain and finishes by
 * resetting the tweened sections of the top table. The button handlers then act on the stored
 * captain.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Hangar;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Buffs;
using AstroLords.Shop;

public class StatisticsPanel : MonoBehaviour
{
	[SerializeField] ShipViewNotBattle _shipView;
	[SerializeField] ShipBattleStatsView _shipBattleStats;
	[SerializeField] GameObject _toHangarButtonParent;
	[SerializeField] GameObject _banishButtonParent;
	[SerializeField] CardHolderView _cardsOnBoard;
	[SerializeField] UITable _statisticsTopTable;

	[SerializeField] BuffsCategoriesView _buffsCategoriesPrefab;
	[SerializeField] BuffsCategoriesView _buffsCategories;

	private LordInfo _captain;

	public void Show(LordInfo captain)
    {
		_captain = captain;
		if (_shipView != null)
		{
            _shipView.SetObservedCaptain(captain);
		}

        // For another player's captain, buffs are switched to captain-only calculation before the
        // stats and buffs below are read.
        if(_captain.Owner != PlayerModel.CurrPlayer)
        {
            captain.SetUseOnlyCaptainCalculatedBuffs();
        }

		if (_shipBattleStats != null)
        {
            _shipBattleStats.Show(captain.ship);
        }

		// A captain can be banished when the shown player has a support mission from this
		// captain's owner.
		bool banishAvailable = GetCaptainsSupportMission() != null; 
		if (_toHangarButtonParent != null)
		{            
			// The hangar button requires that no such mission exists, that the captain belongs to
			// the local player and that it is positioned at a base.
			_toHangarButtonParent.SetActive(!banishAvailable && captain.PlayerId == PlayerModel.CurrPlayer.Id && captain.position.Type == BaseLordLocation.LordsPositionType.BASE);
		}

		if (_banishButtonParent != null)
		{
			_banishButtonParent.SetActive(banishAvailable && BaseView2.ShownPlayer.Id == PlayerModel.CurrPlayer.Id);  
		}

        if(_cardsOnBoard != null)
        {
            _cardsOnBoard.SetCardsHolder(_captain.CardsHolder, null, false, null, true, ShopItemInfoPopup.ShowIdentifiableInfo);
        }

		if(_buffsCategories == null)
		{
			// The buff view is created from the prefab once, under the table, and reused on later
			// calls.
			_buffsCategories = NGUITools.AddChild(_statisticsTopTable.gameObject, _buffsCategoriesPrefab.gameObject).GetComponent<BuffsCategoriesView>();            
		}

		List<BuffConfigAndDescriptorPair> buffsFromCaptain = captain.CalcBuffsFromCaptain();
        _buffsCategories.Show(buffsFromCaptain);

        CloseTweens();
	}

	public void OnGoToHangarClick()
	{
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closeAllPopups();
		// All popups are closed and any entered battle is exited. The shown player and the
		// captain's base are set before the hangar scene loads.
		BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, _captain.position.BaseId);
		if (BattleClient.BattleEntered)
		{
			BattleClient.ExitBattle();
		}
		Scene.LoadScene("hangar");
	}

	public void OnBanishAllyClick()
	{
		SupportMissionInfo missionInfo = GetCaptainsSupportMission();
		if (missionInfo != null)
		{
            BaseView2.ShownPlayer.Missions.banishSupportingLord(missionInfo.id, _captain.Id);
			PopUpController.Instance.closePopup();
		}
	}

	private SupportMissionInfo GetCaptainsSupportMission()
	{
		return BaseView2.ShownPlayer.Missions.getSupportMissionIdByOwnerName(_captain.Owner.Name);
	}

	private void CloseTweens()
	{
		if (_statisticsTopTable != null)
        {
			int counter = 0;
			foreach (UITweener tween in _statisticsTopTable.GetComponentsInChildren<UITweener>(true))
			{
				// The first tweener found is left as it is. Every later one, inactive ones
				// included, is played backwards, so with three tweeners the second and third
				// reverse.
				if (counter != 0)
				{
					tween.Play(false);
				}
				++counter;
			}
            _statisticsTopTable.repositionNow = true;
			// The draggable panel, if there is one, sits on the table's parent and is scrolled
			// back to its start.
			UIDraggablePanel draggable = _statisticsTopTable.transform.parent.GetComponent<UIDraggablePanel>();
			if (draggable != null)
			{
				draggable.ResetPosition();
			}
        }
	}

	public void RepositionStatisticsTable()
	{
		if (_statisticsTopTable != null)
		{
			_statisticsTopTable.repositionNow = true;
		}
	}
}
