/*
 * Holds the shop assortment as six lot lists, a permanent and a dynamic list for each of the
 * basic, unique and improve categories. The lists are filled from server data arranged as sector
 * entries, where "sector" 1 means permanent and any other value means dynamic. A full update
 * clears all six lists, while a category update clears only that category's pair. Each update and
 * purchase notifies observers. One lazily created instance is shared with ShopController2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Shop
{
	public class ShopModel2 : Observable, IShopModelControllable {
		
		private static ShopModel2 _instance;
		
		/// <summary>
		/// GetLots hands out these list instances directly, so callers see later changes.
		/// </summary>
		public List<ShopLot> basicsPermanent;
		public List<ShopLot> basicsDynamic;
		
		public List<ShopLot> uniquePermanent;
		public List<ShopLot> uniqueDynamic;
		
		public List<ShopLot> improvesPermanent;
		public List<ShopLot> improvesDynamic;
		
		/// <summary>
		/// Time of the last full update, which ShopController2.Update compares against the refresh
		/// interval.
		/// </summary>
		private long _lastUpdateTime;
		
		public ShopModel2 ()
		{
			 
			basicsPermanent = new List<ShopLot>();
			basicsDynamic = new List<ShopLot>();
			
			uniquePermanent = new List<ShopLot>();
			uniqueDynamic = new List<ShopLot>();
			
			improvesPermanent = new List<ShopLot>();
			improvesDynamic = new List<ShopLot>();
		}
		
		#region IShopModelControllable implementation
		
		/// <summary>
		/// Clears every list before parsing the "basics", "unique" and "improves" arrays from the
		/// "shop" object.
		/// </summary>
		void IShopModelControllable.UpdateAllFromCommandData (CommandData data){
			
			basicsPermanent.Clear();
			basicsDynamic.Clear();
			uniquePermanent.Clear();
			uniqueDynamic.Clear();
			improvesPermanent.Clear();
			improvesDynamic.Clear();
			
			CommandData shopData = data.GetCommandData("shop");
			
			List<ShopLot> permanent, dynamic;
			
			GetCategoryArrays(ProductCategory.BASIC, out permanent, out dynamic);
			ApplySectorData(shopData.GetArray("basics"), permanent, dynamic);
			
			GetCategoryArrays(ProductCategory.UNIQUE, out permanent, out dynamic);
			ApplySectorData(shopData.GetArray("unique"), permanent, dynamic);
			
			GetCategoryArrays(ProductCategory.IMPROVE, out permanent, out dynamic);
			ApplySectorData(shopData.GetArray("improves"), permanent, dynamic);
			
			// Without "lastUpdateTime" the current tick is used, which delays the next interval
			// refresh by a full interval.
			if(shopData.ContainsKey("lastUpdateTime"))
				_lastUpdateTime = shopData.GetLong("lastUpdateTime");
			else _lastUpdateTime = AppGlobalVariables.ServerTick;

			NotifyObservers();
		}
		
		/// <summary>
		/// Replaces only the named category's lists with the "updated" array; the last update time
		/// is left unchanged.
		/// </summary>
		void IShopModelControllable.UpdateFromGetStoreSector (CommandData data){
			ProductCategory category = (ProductCategory)Enum.Parse(typeof(ProductCategory), data.GetString("productCategory"));
			ArrayList updatedData = data.GetArray("updated");
			ApplySectorData(updatedData, category);
			NotifyObservers();
		}
		
		void IShopModelControllable.BuyItem (ShopLot lot){
		
			// Comparing totals before and after removal detects a lot missing from every list;
			// that case is logged, but observers are still notified.
			int lotsCount = basicsPermanent.Count + basicsDynamic.Count + uniquePermanent.Count + uniqueDynamic.Count + improvesPermanent.Count + improvesDynamic.Count;
			basicsPermanent.Remove(lot);
			basicsDynamic.Remove(lot);
			uniquePermanent.Remove(lot);
			uniqueDynamic.Remove(lot);
			improvesPermanent.Remove(lot);
			improvesDynamic.Remove(lot);
			int newCount = basicsPermanent.Count + basicsDynamic.Count + uniquePermanent.Count + uniqueDynamic.Count + improvesPermanent.Count + improvesDynamic.Count;
			
			if(lotsCount == newCount)
				Debug.LogError("Lot doesnt exist");
			NotifyObservers();
		}
		
		#endregion
		
		public static ShopModel2 Instance
		{
			get
			{
				if(_instance==null) 
				{
					_instance = new ShopModel2();
				}
				
				return _instance;
			}
		}
		
		public long LastUpdateTime
		{
			get { return _lastUpdateTime;}
		}
		
		/// <summary>
		/// Any category other than BASIC or UNIQUE maps to the improve lists.
		/// </summary>
		public List<ShopLot> GetLots (ProductCategory category, bool permanentLots){
			switch(category)
			{
			case ProductCategory.BASIC:
				return permanentLots ? basicsPermanent : basicsDynamic;
			case ProductCategory.UNIQUE:
				return permanentLots ? uniquePermanent : uniqueDynamic;
			default:
				return permanentLots ? improvesPermanent : improvesDynamic;
			}
		}
		
		/// <summary>
		/// Linear scan in fixed list order, returning the first match or null.
		/// </summary>
		public ShopLot GetLotById (int id)
		{
			foreach(ShopLot lot in basicsPermanent)
			{
				if(lot.Id == id) return lot;
			}
			
			foreach(ShopLot lot in basicsDynamic)
			{
				if(lot.Id == id) return lot;
			}
			
			foreach(ShopLot lot in uniquePermanent)
			{
				if(lot.Id == id) return lot;
			}
			
			foreach(ShopLot lot in uniqueDynamic)
			{
				if(lot.Id == id) return lot;
			}
			
			foreach(ShopLot lot in improvesPermanent)
			{
				if(lot.Id == id) return lot;
			}
			
			foreach(ShopLot lot in improvesDynamic)
			{
				if(lot.Id == id) return lot;
			}
			
			return null;
		}
		
		private void GetCategoryArrays(ProductCategory categories, out List<ShopLot> permanent, out List<ShopLot> dynamic)
		{
			// Unlisted categories fall to the basic lists here.
			switch(categories)
			{
			case ProductCategory.BASIC:
			default:
				permanent = basicsPermanent;
								dynamic = basicsDynamic;
				break;
			case ProductCategory.UNIQUE:
				permanent = uniquePermanent;
								dynamic = uniqueDynamic;
				break;
			case ProductCategory.IMPROVE:
				permanent = improvesPermanent;
								dynamic = improvesDynamic;
				break;
			}
		}
		
		private void ApplySectorData(ArrayList lotsSectorData, ProductCategory category)
		{
			List<ShopLot> permanent, dynamic;
			GetCategoryArrays(category, out permanent, out dynamic);
			permanent.Clear();
			dynamic.Clear();
			ApplySectorData(lotsSectorData, permanent, dynamic);	
		}
		
		/// <summary>
		/// Appends without clearing, so callers clear first; each lot is built by ShopLot.Create.
		/// </summary>
		private void ApplySectorData(ArrayList lotsSectorData, List<ShopLot> permanent, List<ShopLot> dynamic)
		{
			foreach (CommandData elementCommandData in lotsSectorData)
			{
				ShopSector CurrentSectorType = (
					elementCommandData.GetInt("sector") == 1 ? ShopSector.PERMANENT : ShopSector.DYNAMIC
					);
				ArrayList productArray = elementCommandData.GetArray("lots");
				List<ShopLot> currSector = CurrentSectorType == ShopSector.PERMANENT ? permanent : dynamic;
				
				foreach (CommandData productCD in productArray)
				{
					currSector.Add(ShopLot.Create(productCD));
				}
			}	
		}
	}
}
