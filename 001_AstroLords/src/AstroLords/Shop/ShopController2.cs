/*
 * Sends shop requests to the server and applies each response to the shop model and to the
 * player's bases and cards. The requests cover fetching the whole assortment, refreshing one
 * category, buying a lot and selling an item. A single lazily created instance holds the pending
 * full-update callback and the interval-refresh state. Update polls the server tick and triggers a
 * full refresh once the assortment interval has passed. Buy and sell requests show a waiting popup
 * that their response handlers hide. Buying a whole category chains single-lot buy requests one
 * after another.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords;
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using Facebook.MiniJSON;
using UnityEngine;

namespace AstroLords.Shop
{
	public class ShopController2
	{
		/// <summary>
		/// Created on first access to Instance; as a public field it can also be assigned directly.
		/// </summary>
		public static ShopController2 _instance;
		
		
		
		/// <summary>
		/// Holds only the latest callback from SendUpdateRequest, so a second request sent before
		/// the first response replaces it.
		/// </summary>
		private System.Action _onUpdateResponse;
		
		/// <summary>
		/// True while a refresh started by Update is in flight, so Update sends no overlapping
		/// requests.
		/// </summary>
		private bool _isUpdatingShopByInterval = false;
		/// <summary>
		/// Server tick before which Update will not retry; pushed forward when a full update fails.
		/// </summary>
		private long _nextIntervalUpdateTry;
		
		
		
		private ShopController2 ()
		{
			
		}
	
		public static ShopController2 Instance
		{
			get
			{
				if(_instance==null) 
				{
					_instance = new ShopController2();
				}
				
				return _instance;
			}
		}
		
		/// <summary>
		/// Model mutations go through the IShopModelControllable interface, whose methods
		/// ShopModel2 implements explicitly.
		/// </summary>
		private static IShopModelControllable Shop {
			get {
				return ShopModel2.Instance;	
			}
		}
		
		
		public void SendUpdateRequest ( System.Action onUpdateResponse  )
		{
			_onUpdateResponse = onUpdateResponse;
			NetworkCommandsProcessor.SendToServer(new CommandData(ServerCommand.ShopGet), OnUpdateResponse);
		}
		
		/// <summary>
		/// tabName is the enum member name, which OnUpdateCategoryResponse turns back into a
		/// ProductCategory with Enum.Parse; onResponse is passed along as a second callback.
		/// </summary>
		public void SendUpdateCategoryRequest ( ProductCategory category, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse )
		{
			CommandData requestData = new CommandData(ServerCommand.ShopUpdate);
			requestData.SetString("tabName", category.ToString());
			NetworkCommandsProcessor.SendToServer(requestData, OnUpdateCategoryResponse, onResponse);
		}
		
		/// <summary>
		/// Set when a buy request goes out and cleared at the start of OnBuyResponse.
		/// </summary>
		public static bool IsBuyingShopLot
		{
			get; private set;
		}
		
		/// <summary>
		/// onComplete receives the response's success flag, and BuyLotsList relies on it to chain
		/// purchases; the waiting popup is hidden in OnBuyResponse.
		/// </summary>
		public void SendBuyFromShopItemRequest ( ShopLot lot, long asteroidId, CurrencyType currencyType, Action<bool> onComplete=null )
		{
			IsBuyingShopLot = true;
			
			CommandData requestData = new CommandData(ServerCommand.ShopBuy);
			requestData.SetLong("baseId", asteroidId);
			requestData.SetLong("lotId", lot.Id);
			requestData.SetString("currency", currencyType.ToString());
			
			NetworkCommandsProcessor.SendToServer(requestData, OnBuyResponse, (responseData, requestData1) =>
			                                      {
				if(onComplete != null) onComplete(NetworkCommandsProcessor.GetSuccess(responseData));
			});
			
			WaitingTimerPopup.Show();
		}
		
		public void SendSellToShopItemRequest ( long baseId, EntityType type, int count, long id, string name, CurrencyType currencyType, NetworkCommandsProcessor.SendToServerResponseDelegate onSellResponse=null  )
		{
			// The count is adjusted by SpoilingController.PreSpoil before it is sent.
			count = SpoilingController.PreSpoil(count, type, baseId);
			
			CommandData requestData = new CommandData(ServerCommand.ShopSell);
			requestData.SetLong("baseId", baseId);
			requestData.SetString("type", Entity.EntityTypeToName(type));
			// Countable goods, meaning those with no name or of type Surprise, send "value"; named
			// items send name and id, and OnSellResponse picks its branch by whether "value" is
			// present.
			if(String.IsNullOrEmpty(name) || type == EntityType.Surprise)
				requestData.SetInt("value", count);
			else
			{
				requestData.SetString("name", name);
				requestData.SetLong("id", id);
			}
			requestData.SetString("currency", currencyType.ToString());
			
			NetworkCommandsProcessor.SendToServer(requestData, OnSellResponse, onSellResponse);
			
			WaitingTimerPopup.Show();
		}
		
		private void OnUpdateResponse ( CommandData responseData, CommandData requestData  )
		{
			// On error the interval flag is cleared and the next try is pushed back one interval
			// (tick 1000, interval 300 gives 1300); _onUpdateResponse is not called.
			if(NetworkCommandsProcessor.GetError(responseData) != AppGlobalConstants.ErrorCodes.None )
			{
				_isUpdatingShopByInterval = false;
				_nextIntervalUpdateTry = AppGlobalVariables.ServerTick + ShopConfig.Instance.AssortmentUpdateInterval;
				PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
				return;
				
			}
			
			// Replaces every lot list in the model with the response contents.
			Shop.UpdateAllFromCommandData(responseData);
			
			if(_onUpdateResponse != null)
				_onUpdateResponse();
		}
		
		/// <summary>
		/// Same full replacement, fed from server-ready data, with no callback.
		/// </summary>
		public void InitFromServerReady(CommandData data)
		{
			Shop.UpdateAllFromCommandData(data);
		}
		
		private void OnUpdateCategoryResponse(CommandData responseData, CommandData requestData ) 
		{
			if(NetworkCommandsProcessor.GetError(responseData) != AppGlobalConstants.ErrorCodes.None )
			{
				
				PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
				return;
				
			}
			
			// The batch groups the Deuterium change below into one resource notification.
			BaseView2.ShownBase.StartResourcesBatchChange();
			Shop.UpdateFromGetStoreSector(responseData);
			ProductCategory category = (ProductCategory)Enum.Parse(typeof(ProductCategory), requestData.GetString("tabName"));
			// The refresh cost is deducted locally only after the server confirms, using the
			// category read back from the request's tabName.
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, ShopConfig.Instance.GetUpdateShopItemsPrice(category).Deuterium);
			BaseView2.ShownBase.EndResourcesBatchChange();
			
			PopUpController.Instance.showAlertWithMessageKey("SHOP_ASSORTMENT_UPDATED");
		}
		
		private void OnBuyResponse ( CommandData responseData, CommandData requestData  )
		{
			// The flag and popup are reset before the error check, so they are also cleared on
			// failure.
			IsBuyingShopLot = false;
			WaitingTimerPopup.Hide();
			
			string error = NetworkCommandsProcessor.GetError(responseData);
			if(error != AppGlobalConstants.ErrorCodes.None)
			{
				PopUpController.Instance.showAlertWithMessageKey(error.ToString());
				return;
			}
			
			// Base id, lot id and currency are read back from the request, because the response
			// carries only the result.
			int baseId = requestData.GetInt("baseId");
			BaseModel2 baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
			baseModel.StartBatchChange();
			
			// Adds the purchased resources and cards to the base and player.
			AddEntityContainerToBase(baseId, responseData);
			
			HandleBoosterOpen(responseData);
			
			// change shop
			int lotId = requestData.GetInt("lotId");
			// The lot is looked up before Shop.BuyItem removes it from the model, and it is still
			// used for pricing afterwards.
			ShopLot lot = ShopModel2.Instance.GetLotById(lotId);
			Shop.BuyItem(lot);
			
			EntityContainer ec = lot.GetBuyFromShopPrice();
			CurrencyType playerCurrency = (CurrencyType)Enum.Parse(typeof(CurrencyType), requestData.GetString("currency"));
			
			int discount, actualPrice;
			// Splits the price for the chosen currency into an actual part and a discount part,
			// for example a price of 100 might split into 80 actual and 20 discount.
			lot.GetBuyPriceAndDiscountWithCurrency(playerCurrency, out discount, out actualPrice);
			
			// The actual part is charged in the currency's entity type; the discount part, if
			// positive, is charged from the currency's discount entity type.
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityContainer.CurrencyTypeToEntityType(playerCurrency), actualPrice, baseId);
			
			if(discount > 0)
				PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityContainer.CurrencyTypeToDiscountEntityType(playerCurrency), discount, baseId);
			
			baseModel.EndBatchChange();
		}
		
		/// <summary>
		/// Reads the "resources" container from a response, adds each quantity to the base, and
		/// adds each identifiable to the player's cards. Both the base and the card collection are
		/// wrapped in batch changes so each notifies once.
		/// </summary>
		public static void AddEntityContainerToBase(long baseId, CommandData responseData)
		{
			BaseModel2 baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
			baseModel.StartBatchChange();
			
			CommandData cdEntityContainer = responseData.GetCommandData("resources");
			EntityContainer ec = new EntityContainer(cdEntityContainer, true, false);
			foreach (EntityType key in ec.Quantities.Keys)
			{
				int quantityInEntityType = ec.GetQuantityInEntityType(key);
				
				baseModel.AddToEntitiesCountOnBase(key, quantityInEntityType);
			}
			
			((IObservable)PlayerModel.CurrPlayer.Cards).StartBatchChange();
			
			foreach(CardModel cardModel in ec.Identifiables)
				PlayerModel.CurrPlayer.AddCard(cardModel);
			
			((IObservable)PlayerModel.CurrPlayer.Cards).EndBatchChange();
			
			baseModel.EndBatchChange();
		}
		
		/// <summary>
		/// Parses "resources" again and shows the card popup only when two or more cards came back,
		/// so a single-card purchase shows nothing.
		/// </summary>
		private void HandleBoosterOpen(CommandData data)
		{
			CommandData cdEntityContainer = data.GetCommandData("resources");
			EntityContainer ec = new EntityContainer(cdEntityContainer, true, false);
			if(ec.Identifiables.Count < 2)
				return;
			
			CardHolderView.Show(ec.Identifiables, AstroLordsLocalization.getValue("BOOSTER_OPEN_POPUP_TITLE"));
		}
		
		private void OnSellResponse ( CommandData responseData, CommandData requestData  )
		{
			WaitingTimerPopup.Hide();
			
			// Success here comes from the "success" flag rather than an error code; on failure the
			// handler returns silently after hiding the popup.
			bool success = responseData.GetBool("success");
			if(!success)
				return;
			
			int baseId = requestData.GetInt("baseId");
			BaseModel2 baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
			baseModel.StartBatchChange();
			
			EntityType type = Entity.NameToEntityType(requestData.GetString("type"));
			
			// Stays at 1 for the identifiable branch, which sells a single card.
			int count = 1;
			string name = null;
			long id = 0;
			ShopLot lot;
			// "value" is present only for countable sales, as set up in SendSellToShopItemRequest.
			if(requestData.ContainsKey("value"))
			{
				count = requestData.GetInt("value");
				baseModel.SubtractEntitiesCountOnBase(type, count);
				lot = new ShopCountableLot(type, count, true);
			}
			else
			{
				name = requestData.GetString("name");
				id = requestData.GetInt("id");
				
				PlayerModel.CurrPlayer.RemoveCard(id);
				
				// The lot is built only to compute the sell price below.
				lot = new ShopIdentifiableLot(id, type, name, true);
			}
			
			CurrencyType playerCurrency = (CurrencyType)Enum.Parse(typeof(CurrencyType), requestData.GetString("currency"));
			
			EntityContainer ec = lot.GetSellToShopPrice();
			// The payout is the lot's sell price in the chosen currency, credited to that
			// currency's discount entity type.
			PlayerModel.CurrPlayer.AddToEntitiesCount(EntityContainer.CurrencyTypeToDiscountEntityType(playerCurrency), ec.GetPriceInCurrency(playerCurrency), baseId);
			
			baseModel.EndBatchChange();
		}
		
		/// <summary>
		/// Items in the Shell category plus the listed types can be sold to the shop.
		/// </summary>
		public static bool CanBeSoldInShop(EntityType type)
		{
			if(Entity.EntityTypeToCategory(type) == EntityCategory.Shell ||
			   type == EntityType.Minerals ||
			   type == EntityType.Microchip ||
			   type == EntityType.Minibot ||
			   type == EntityType.Officer ||
			   type == EntityType.Improve ||
			   type == EntityType.Artifact ||
			   type == EntityType.QuestCard ||
			   type == EntityType.Surprise ||
			   type == EntityType.Contract
			   )
				return true;
			else return false;
		}
		
		
		/// <summary>
		/// Differs from the sell list: Pack is included, while Minibot, QuestCard and Surprise are
		/// not.
		/// </summary>
		public static bool CanBeBoughtInShop(EntityType type)
		{
			if(Entity.EntityTypeToCategory(type) == EntityCategory.Shell ||
			   type == EntityType.Minerals ||
			   type == EntityType.Microchip ||
			   type == EntityType.Officer ||
			   type == EntityType.Improve ||
			   type == EntityType.Artifact ||
			   type == EntityType.Pack ||
			   type == EntityType.Contract
			   )
				return true;
			else return false;
		}
		
		public enum ShopOperation
		{
			BUY_FROM_SHOP,
			SALE_TO_SHOP
		}


		public void Update ()
		{
			// Returns early while a refresh is in flight or during the back-off after a failure.
			if(_isUpdatingShopByInterval || AppGlobalVariables.ServerTick < _nextIntervalUpdateTry) return;
			
			// Example: with last update 1000 and interval 300, a refresh is sent once the tick
			// passes 1300.
			if(ShopModel2.Instance.LastUpdateTime +  ShopConfig.Instance.AssortmentUpdateInterval< AppGlobalVariables.ServerTick)
			{
				_isUpdatingShopByInterval = true;
				SendUpdateRequest(OnShopUpdatedByInterval);
			}
		}

		private void OnShopUpdatedByInterval ()
		{
			_isUpdatingShopByInterval=false;
		}

		/// <summary>
		/// Sums buy prices in the currency over the category's permanent and dynamic lots, then
		/// splits the total once into actual price and discount. Both parts are returned in one
		/// container.
		/// </summary>
		public static EntityContainer GetBuyAllPrice (ProductCategory category, CurrencyType currency)
		{
			int totalPrice = 0;
			foreach(ShopLot lot in ShopModel2.Instance.GetLots(category, true))
			{
				int price = lot.GetBuyFromShopPrice().GetPriceInCurrency(currency);
				totalPrice+=price;
			}
			
			foreach(ShopLot lot in ShopModel2.Instance.GetLots(category, false))
			{
				int price = lot.GetBuyFromShopPrice().GetPriceInCurrency(currency);
				totalPrice+=price;
			}
			
			int discount, actualPrice;
			ShopLot.GetBuyPriceAndDiscountWithCurrency(currency, totalPrice, out discount, out actualPrice);
			
			EntityContainer ec = new EntityContainer(false);
			ec.Add(EntityContainer.CurrencyTypeToEntityType(currency), actualPrice);
			ec.Add(ShopView2.GetDiscountTypeByCurrency(currency), discount);
			
			return ec;
		}

		/// <summary>
		/// Collects the category's lots with a positive price in the currency, permanent lots
		/// first, then buys them one by one.
		/// </summary>
		public void SendBuyAllFromShopRequest (ProductCategory category, CurrencyType currency, long baseId, System.Action<bool> onComplete)
		{
			List<ShopLot> lotsToBuy = new List<ShopLot>();
			
			foreach(ShopLot lot in ShopModel2.Instance.GetLots(category, true))
			{
				if(lot.GetBuyFromShopPrice().GetPriceInCurrency(currency)>0)
					lotsToBuy.Add(lot);
			}
			
			foreach(ShopLot lot in ShopModel2.Instance.GetLots(category, false))
			{
				if(lot.GetBuyFromShopPrice().GetPriceInCurrency(currency)>0)
					lotsToBuy.Add(lot);
			}
			
			BuyLotsList(lotsToBuy, currency, baseId, onComplete);

		}

		/// <summary>
		/// Buys the first lot and recurses from that buy's callback, so only one request is in
		/// flight at a time. An empty list reports true; the first failure reports false, and lots
		/// bought before it stay bought.
		/// </summary>
		private void BuyLotsList(List<ShopLot> lots, CurrencyType currency, long baseId, Action<bool> onComplete)
		{
			if(lots.Count == 0 )
			{
				if(onComplete != null)
					onComplete(true);
				return;
			}

			ShopLot nextLot = lots[0];
			// Consumes the caller's list from the front.
			lots.RemoveAt(0);
			SendBuyFromShopItemRequest(nextLot, baseId, currency, delegate(bool success) {
						
						if(!success)
						{
							if(onComplete != null)
								onComplete(false);
							return;
						}
						BuyLotsList(lots, currency, baseId, onComplete);

					});
		}
	}
}
