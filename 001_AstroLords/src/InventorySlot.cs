/*
 * Renders one inventory card and routes clicks on it either to the matching info popup or to
 * surprise activation. Build stores the card model and sets sprites and labels by the card's
 * entity type. It also shows a countdown for durable cards and fills buff icons from the
 * enhancement config. The click handlers later read the stored model. Surprise activation is a
 * chain of static calls: a spending confirmation, then a server command, then, on success, a local
 * deduction of the price and one surprise, followed by display of the received items.
 */
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventorySlot : MonoBehaviour
{
	#region Fields
	[SerializeField] GameObject _iconsParent;

	[SerializeField] UISprite _sprite;
	[SerializeField] TimeOutputLabel _timeLabel;
	[SerializeField] GameObject _timeIcon;
	[SerializeField] UISprite _cardIcon;
	[SerializeField] UISprite _generalIcon;
	[SerializeField] GameObject _activateButton;
	[SerializeField] GameObject _footerSprite;

	[SerializeField] UILabel _titleLabel;
	[SerializeField] UILabel _bossLevelLabel;

	List<UISprite> _icons;

	/// <summary>
	/// Stored by Build and read by ClickOnSlot, so a click before Build fails on null.
	/// </summary>
	CardModel _inventoryAdapterSlot;
	#endregion

	public void Build(CardModel data)
	{
		_inventoryAdapterSlot = data;

		_sprite.spriteName = data.SpriteName;
		// Everything from "_special" onward is cut off and the sprite is tinted red; for example
		// "ship_special_2" becomes "ship".
		if (data.SpriteName.Contains("_special"))
		{
			_sprite.spriteName = data.SpriteName.Remove(data.SpriteName.IndexOf("_special"));
			_sprite.color = Color.red;
		}
		_sprite.MakePixelPerfect();
		// The sprite is first set to native size and then scaled relative to a 74-unit limit.
		_sprite.ClampSpriteScaleRelatively(74);

		_cardIcon.spriteName = data.CardCoverSprite;
		_cardIcon.MakePixelPerfect();

		// Only surprise cards get the activate button.
		_activateButton.SetActive(data.EnhancementCardType == EntityType.Surprise);

		// The title label shows for bosses and officers, and the level label only for bosses.
		_titleLabel.gameObject.SetActive(data.EnhancementCardType == EntityType.Boss || data.EnhancementCardType == EntityType.Officer);
		_bossLevelLabel.gameObject.SetActive(data.EnhancementCardType == EntityType.Boss);

		if (data.EnhancementCardType == EntityType.Boss)
		{
			_titleLabel.text = AstroLordsLocalization.getValue("LEVEL");
			_bossLevelLabel.text = data.title;
			_cardIcon.color = Color.green;
		}
		else if (data.EnhancementCardType == EntityType.Officer)
		{
			_titleLabel.text = AstroLordsLocalization.getFormat("officers_{0}_description", data.name);
		}

		// Only durable cards carry a duration, so the timer is hidden for all others.
		if (data is DurableCardModel)
		{
			_timeLabel.Duration = (data as DurableCardModel).Duration;
			_timeLabel.gameObject.SetActive(true);
		}
		else
		{
			_timeLabel.gameObject.SetActive(false);
		}

		if (data.HasBuffs)
		{
			CreatePredicate(data.name);
		}

		if (_iconsParent != null)
		{
			// Hiding the parent covers the case where no icons were built.
			_iconsParent.SetActive(data.HasBuffs);
		}
	}

	/// <summary>
	/// The icon list is rebuilt from the hierarchy on every call, and buffs are looked up by the
	/// card name.
	/// </summary>
	void CreatePredicate(string name)
	{
		findIcons();
		createIcons(AppFacade.ConfigController.enhancementConfigByKey(name).BuffsConfig);

		// Tells an attached UITable to lay out again now that icons were shown or hidden.
		if (_iconsParent.GetComponent<UITable>() != null)
		{
			_iconsParent.GetComponent<UITable>().repositionNow = true;
		}
	}

	/// <summary>
	/// Fills icon slots in order with the non-empty stat icons and hides the unused slots. For
	/// example, with 4 slots and 3 stats where the second has no icon, slots 0 and 1 are filled and
	/// slots 2 and 3 are hidden. Any extra stats beyond the slot count are dropped.
	/// </summary>
	void createIcons(List<BuffConfig> data)
	{
		if (data == null)
		{
			return;
		}
		var statConfigs = StatisticsConfigInfo.generateStatConfigsByBuffs(data);

		int statIndex = 0;

		foreach (var item in statConfigs)
		{
			if (string.IsNullOrEmpty(item.icon))
			{
				continue;
			}

			if (statIndex >= _icons.Count)
			{
				break;
			}

			_icons[statIndex].spriteName = item.icon;
			_icons[statIndex].gameObject.SetActive(true);

			statIndex++;
		}

		for (int i = statIndex; i < _icons.Count; i++)
		{
			_icons[i].gameObject.SetActive(false);
		}
	}

	private void findIcons()
	{
		var names = _iconsParent.recursiveChildsContainsName("item");
		// Sorting by name keeps the slot order stable regardless of hierarchy order.
		names = names.sortByString(x => x.name);

		_icons = new List<UISprite>();
		foreach (var go in names)
		{
			_icons.Add(go.GetComponent<UISprite>());
		}
	}

	#region BtnActions
	public void ClickOnSlot()
	{
		EntityType type;
		// Only improvements, officers, artifacts and contracts get a shop info popup; every other
		// type opens the general item popup and returns.
		switch (_inventoryAdapterSlot.EnhancementCardType)
		{
			case EntityType.Improve:
			case EntityType.Officer:
			case EntityType.Artifact:
			case EntityType.Contract:
				type = _inventoryAdapterSlot.EnhancementCardType;
				break;
			default:
				AppFacade.PopUpController.showPopUpWithData("Profile/GeneralItemInfoPopUp", _inventoryAdapterSlot);
				Debug.Log("Casey's handlers for ClickOnSlot");
				return;
		}

		if (_inventoryAdapterSlot.EnhancementCardType == EntityType.Contract)
		{
			// Assumes a Contract-typed card is a ContractModel so that its delay can be read.
			var _inventoryAdapterSlotContract = _inventoryAdapterSlot as ContractModel;
			ShopItemInfoPopup.ShowContractInfoInfo(type, _inventoryAdapterSlot.name, _inventoryAdapterSlotContract.delay);
		}
		else
		{
			ShopItemInfoPopup.ShowIdentifiableInfo(new ShopIdentifiableLot(-1, type, _inventoryAdapterSlot.name, false));
		}
	}

	public void OnActivateClick()
	{
		OnActivateSurprizeClick();
	}

    private static void OnActivateSurprizeConfimed(bool isConfirmed)
	{
		if (!isConfirmed)
			return;

		// The popup is closed before the request is sent, so the server reply arrives with no
		// popup open.
		PopUpController.Instance.closePopup();

		var command = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.ProfileActivateSerprise);
		NetworkCommandsProcessor.SendToServer(command, OnSurprizeActivated);
	}
	private static void OnSurprizeActivated(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
	{
		var error = NetworkCommandsProcessor.GetError(responseData);
		// Any error stops processing; only a deuterium shortage shows an alert, and other errors
		// are dropped silently.
		if (!String.IsNullOrEmpty(error))
		{
			if (error == AppGlobalConstants.ErrorCodes.NotEnoughDeuterium)
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
			return;
		}

		// The local counts are adjusted after a success reply: the configured price in deuterium
		// and one surprise.
		PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, ConfigController.Instance.getConfig<MissionConfig>().surpriceActivatePrice);
		PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Surprise, 1);
		var commandsData = responseData.GetCommandData("data");
		var container = new EntityContainer(commandsData);
		CardHolderView.Show(container.Identifiables, AstroLordsLocalization.getValue("SURPRIZE_OPEN_POPUP_TITLE"));
		// Received items are shown first and then added to the player for the currently shown
		// base.
		container.AddToPlayer(BaseView2.ShownBaseId, PlayerModel.CurrPlayer.Id);
	}

    public static void OnActivateSurprizeClick()
	{
		SpendingConfirmationPopup.Show(OnActivateSurprizeConfimed,
			AstroLordsLocalization.getValue("ACTIVATE_SURPRISE_QUESTION"),			      
			ConfigController.Instance.getConfig<MissionConfig>().surpriceActivatePrice,
			CurrencyType.DEUTERIUM);
	}
	#endregion
}
