/*
 * Handles the trade screen's UI events and passes them to its TradeController and that
 * controller's model. Button handlers open the buy, sell and auto-purchase popups, refresh the
 * market, switch the selected resource or base, and sort the lot lists. After changing the model,
 * the handlers call dataChanged on the bound property so the views redraw. When a slot limit is
 * reached, the player is offered a premium service instead, and a confirmed purchase triggers a
 * market reload or a slot count update. Base selection goes through one overload and is carried
 * out on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using AstroLords.Domain.OortCloud;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Player;
using Astrolords.Datatypes;
using AstroLords.Premium;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.UI.Oort
{
    public class TradeUIController : BaseInternalController<TradeController>
	{
		/// <summary>
		/// One comparer per lot list. ProcessSorting sets a comparer's sort type before each sort,
		/// so each comparer keeps the last chosen type.
		/// </summary>
		private PurchaseTradeLotComparer _purchaseComparer;
		private SellingTradeLotComparer _sellingComparer;
		private AutoPurchaseTradeLotComparer _autoPurchaseComparer;

		public TradeUIController()
		{
			_purchaseComparer = new PurchaseTradeLotComparer();
			_sellingComparer = new SellingTradeLotComparer();
			_autoPurchaseComparer = new AutoPurchaseTradeLotComparer();
		}

		public override void OnDisable ()
		{
			base.OnDisable ();
			// The controller is deallocated on every disable, after the base class has handled it.
			Dealloc();
		}

		/// <summary>
		/// Replaces the data of the topmost open popup with the resource that
		/// controller.NextResource returns for this offset, keeping the current base. Does nothing
		/// when no popup is open or the popup has no observer.
		/// </summary>
		public void updateSellPopUp(int offset)
		{
            var popup = PopUpController.Instance.getLastActivePopUp();
            if(null == popup) return;
			var observer = popup.GetComponent<BaseObserverBehaviour>();
			if(null == observer) return;

			observer.DataChanged(observer.Key, new SalePopUpData(controller.NextResource(offset), controller.model.CurrentBase));
		}

		/// <summary>
		/// Same flow as updateSellPopUp, but builds auto-purchase popup data.
		/// </summary>
		public void updateAutoPurchasePopUp(int offset)
		{
            var popup = PopUpController.Instance.getLastActivePopUp();
            if (null == popup) return;
			var observer = popup.GetComponent<BaseObserverBehaviour>();
			if(null == observer) return;

			observer.DataChanged(observer.Key, new AutoPurchasePopUpData(controller.NextResource(offset), controller.model.CurrentBase));
		}

		public void OnRefreshTradeClick()
		{
			controller.GetMarket();
		}

		/// <summary>
		/// Clears every product selection, rebuilds the merged lot lists and turns the all-products
		/// filter on. When CurrentProducts is null, only the notifications and the rebuild run.
		/// </summary>
		public void OnChooseAllResourcesClick()
		{
			if(controller.model.CurrentProducts != null)
			foreach(var product in controller.model.CurrentProducts)
			{
				product.isSelected = false;
			}
			controller.model.CurrentProductsProperty.dataChanged();
			UpdateAllLotsLists();
            if (!controller.model.IsAllProductFilterEnabled)
                controller.model.IsAllProductFilterEnabled = true;

		}

		/// <summary>
		/// Marks as selected only products of the clicked product's type and turns the all-products
		/// filter off. Market capacity is recomputed only when the selected resource actually
		/// changes.
		/// </summary>
		public void OnSelectNewProduct(TradeProductInfo product)
		{
            if (controller.model.IsAllProductFilterEnabled)
                controller.model.IsAllProductFilterEnabled = false;
            
			foreach(var prod in controller.model.CurrentProducts)
			{
				prod.isSelected = false;
				if(prod.type == product.type)
					prod.isSelected = true;
			}
			controller.model.CurrentProductsProperty.dataChanged();
			if(controller.model.selectedResource != product.type)
			{
				controller.model.selectedResource = product.type;
		    	controller.model.CurrentMarket.MarketCapacity = controller.model.getMarketCapacityBySelectedResource();
			}
			controller.UpdateLotLists();
		}

		/// <summary>
		/// Builds flat purchase, selling and auto-purchase lists by walking every entity type in
		/// the lot configs and taking each market map's lots for that type. The lists therefore
		/// follow the configs' key order. They replace the market's lists, then a single
		/// notification is raised.
		/// </summary>
		public void UpdateAllLotsLists()
		{
			var purchaseLots = new List<PurchaseTradeLotInfo>();
			var sellingLots = new List<SellingTradeLotInfo>();
			var autoPurchaseLots = new List<AutoTradeLotInfo>();

			foreach(var type in controller.model.Config.lotConfigs.Keys)
			{
				purchaseLots.AddRange(controller.GetLotsListByEntity<PurchaseTradeLotInfo>(controller.model.CurrentMarket.purchaseLotsMap, type));
				sellingLots.AddRange(controller.GetLotsListByEntity<SellingTradeLotInfo>(controller.model.CurrentMarket.sellingLotsMap, type));
				autoPurchaseLots.AddRange(controller.GetLotsListByEntity<AutoTradeLotInfo>(controller.model.CurrentMarket.autoLotsMap, type));
			}
	
			controller.model.CurrentMarket.purchaseLots = purchaseLots;
			controller.model.CurrentMarket.sellingLots = sellingLots;
			controller.model.CurrentMarket.autoLots = autoPurchaseLots;

			controller.model.CurrentMarketProperty.dataChanged();
		}

		public void OnMakePurchaseClick(PurchaseTradeLotInfo lot)
		{
			PopUpController.Instance.showPopUpWithData("Market/MarketBuyPopup", new PurchasePopUpData(lot));
		}

		public void OnAddSellingLotClick()
		{
			// Once selling slots reach the base's lot limit, a premium slot offer is shown instead
			// of the sale popup, and a confirmed purchase reloads the market.
			if (controller.model.SellingSlotsCount >= controller.model.InitialLotsLimit)
			{
				var errorMessage = AstroLordsLocalization.getValue("OORT_TRADE_SELLING_SLOTS_OVERLIMIT");
				PremiumServicesView.ShowBuyServiceProposition(errorMessage, PremiumServicesConfig.SellingSlotsLimitName,
				                                              OnSlotsLimitIncreased);
				return;
			}

			MakeSalePopUpObserver.Show(new SalePopUpData(controller.model.selectedResource, controller.model.CurrentBase));
		}

		private void OnSlotsLimitIncreased(bool confirmed)
		{
			if (!confirmed)
				return;

			controller.GetMarket();
		}

		public void OnAddAutoPurchaseLotClick()
		{
			// Opens the auto-purchase popup while a free slot remains; otherwise it offers the
			// premium slot service.
			if (controller.model.AutoSlotsCount < controller.model.AutoSlotsLimit)
			{
				MakeAutoPurchasePopUpObserver.Show(new AutoPurchasePopUpData(controller.model.selectedResource, controller.model.CurrentBase));
				return;
			}

			OnBuyAutoPurchasePremiumClick();
		}

		/// <summary>
		/// Both decline handlers only close the topmost popup.
		/// </summary>
		public void OnConfirmationDeclined(AcceptPopUpData data)
		{
			PopUpController.Instance.closePopup();
		}

		public void OnBuyAutoPurchasePremiumClick()
		{
			PremiumServicesView.ShowBuyServiceProposition(AstroLordsLocalization.getValue("OORT_TRADE_AUTOPURCHASE_OVERLIMIT_LABEL"),
			                                              PremiumServicesConfig.AutoPurchaseSlotsServiceName,
			                                              OnBuySlotConfirmed);
		}

		public void OnBuyPremiumAccountClick()
		{
			PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("OORT_TRADE_AUTOPURCHASE_BUY_PREMIUM"),
			                                                     OnPremiumAccountBuyConfirmed);
		}

		private void OnBuySlotConfirmed(bool confirmed)
		{
			if (!confirmed)
				return;

			controller.UpdateAutoPurchaseSlotsCount();
		}

		private void OnPremiumAccountBuyConfirmed(bool confirmed)
		{
			if (!confirmed)
				return;

			controller.UpdateAutoPurchaseSlotsCount();
		}

		public void OnPremiumNoClick()
		{
			PopUpController.Instance.closePopup();
		}

		public void OnPremiumAccepted()
		{
			PopUpController.Instance.closePopup();
			Debug.LogError("TradeUIController.OnPremiumAccepted");
		}

		public void OnPremiumYesClick(PremiumAutobuySlotPopUpData premiumData)
		{
			// Compares the deuterium on the current base with the popup's price. If there is not
			// enough, an error alert is shown and nothing else happens; otherwise the popup closes
			// and the controller raises the limit.
			var baseModel = PlayerModel.CurrPlayer.GetBaseModel(controller.model.CurrentBase.id);
			if(baseModel.EntitiesCountOnBase(EntityType.Deuterium) < premiumData.price)
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
				return;
			}
			
			PopUpController.Instance.closePopup();
			controller.IncreaseAutoPurchaseSlotLimit();
		}

		/// <summary>
		/// The name and index variants both resolve a base id and then go through SelectBase(long).
		/// </summary>
		public void SelectBase(string baseName)
		{
			var baseId = PlayerModel.CurrPlayer.GetBaseIdByName(baseName);
			SelectBase(baseId);
		}

		public void onBasesListChangeSelection()
		{
			var baseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(controller.SelectedBaseInd);
			SelectBase(baseId);
		}

		public void SelectBase(long baseId)
		{
			var currBase = PlayerModel.CurrPlayer.GetBaseModel(baseId);
			// Keeps SelectedBaseInd in step with the chosen base's index, writing it only when it
			// differs.
			if (currBase.Index != controller.SelectedBaseInd)
			    controller.SelectedBaseInd = currBase.Index; 
			var baseInfo = new ExtendedBaseInfo(currBase);
			onSelectData(baseInfo);
		}

		private void onSelectData(object data)
		{
			// The controller's base switch runs on the next frame rather than during this call.
			MonoBehaviourInstance.ExecuteAtNextFrame(() =>
			{
				controller.selectBase(data as ExtendedBaseInfo);
			});
		}

		public void OnSortPurchaseByCountClick(GameObject gameObject)
		{	
			ProcessSorting(TradeLotSortType.ByCount, _purchaseComparer, controller.model.CurrentMarket.purchaseLots);
		}
		
		public void OnSortPurchaseByPricePerUnitClick()
		{
			ProcessSorting(TradeLotSortType.ByPricePerUnit, _purchaseComparer, controller.model.CurrentMarket.purchaseLots);
		}

		public void OnSortPurchaseByPriceClick()
		{
			ProcessSorting(TradeLotSortType.ByPrice, _purchaseComparer, controller.model.CurrentMarket.purchaseLots);
		}

		public void OnSortBySellerClick()
		{
			ProcessSorting(TradeLotSortType.BySeller, _purchaseComparer, controller.model.CurrentMarket.purchaseLots);
		}

		public void OnSortByAvailiabilityClick()
		{
			ProcessSorting(TradeLotSortType.ByAvailiability, _purchaseComparer, controller.model.CurrentMarket.purchaseLots);
		}

		public void OnSortSellingByCountClick()
		{
			ProcessSorting(TradeLotSortType.ByCount, _sellingComparer, controller.model.CurrentMarket.sellingLots);
		}

		public void OnSortSellingByPricePerUnitClick()
		{
			ProcessSorting(TradeLotSortType.ByPricePerUnit, _sellingComparer, controller.model.CurrentMarket.sellingLots);
		}

		public void OnSortSellingByPriceClick()
		{
			ProcessSorting(TradeLotSortType.ByPrice, _sellingComparer, controller.model.CurrentMarket.sellingLots);
		}

		public void OnSortByLastBuyerClick()
		{
			ProcessSorting(TradeLotSortType.ByLastSeller, _sellingComparer, controller.model.CurrentMarket.sellingLots);
		}

		public void OnSortByDesiredCountClick()
		{
			ProcessSorting(TradeLotSortType.ByDesiredCount, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots);
		}

		public void OnSortByPurchasedClick()
		{
			ProcessSorting(TradeLotSortType.ByPurchased, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots);
		}

		public void OnSortAutoByPricePerUnitClick()
		{
			ProcessSorting(TradeLotSortType.ByPricePerUnit, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots);
		}

		public void OnSortByLastSellerClick()
		{
			ProcessSorting(TradeLotSortType.ByLastBuyer, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots);
		}

		private TradeLotSortType _lastPurchaseSortType;
		private TradeLotSortType _lastSellingSortType;
		private TradeLotSortType _lastAutoPurchaseSortType;
		
		/// <summary>
		/// Sorts the given list in place with the comparer set to this type, then notifies
		/// CurrentMarketProperty so the tables redraw. Example: OnSortSellingByPriceClick sorts
		/// sellingLots with _sellingComparer using ByPrice.
		/// </summary>
		private void ProcessSorting<T>(TradeLotSortType type, BaseTradeLotComparer<T> comparer, List<T> unsortedList) where T : BaseTradeLotInfo
		{
			comparer.SortingType = type;
			unsortedList.Sort(comparer);
            controller.model.CurrentMarketProperty.dataChanged();
		}

		/// <summary>
		/// Reruns the add-selling-lot flow, which checks the slot limit again.
		/// </summary>
		private void onExtraLotIncreaseSuccess()
		{
			OnAddSellingLotClick();
		}
	}
}
