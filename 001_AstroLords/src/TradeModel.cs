
/*
 * Holds the trade screen's state: the current market, base, products, selected resource and slot
 * counts, exposed as bindable properties, plus one MarketData per base id kept in a dictionary.
 * Three of these properties also have BindingProperty wrappers, and the UI controller raises their
 * dataChanged notifications after changing the data. Several getters compute their value on each
 * read from the shown player, the current base or TradeController, and their setters ignore the
 * assigned value. ApplyDataToMarkets fills the per-base markets from command data. Dealloc clears
 * the map, after which getMarketByBase returns null.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Quests;
using AstroLords.UI;
using AstroLords.UI.Oort;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TradeModel : IBindable, IModelBindable, IDealloc
{
    #region Bindings
    public readonly BindingProperty<MarketData> CurrentMarketProperty;
    public readonly BindingProperty<int> InitialLotsLimitProperty;
    public readonly BindingProperty<List<TradeProductInfo>> CurrentProductsProperty;
    #endregion


    public TradeModel()
    {
        // Each binding wraps the getter and setter of the matching property, so setting through a
        // binding writes that property.
        CurrentMarketProperty = new BindingProperty<MarketData>(
            delegate
            { return this.CurrentMarket; },
            delegate(MarketData value)
            { this.CurrentMarket = value; });
        InitialLotsLimitProperty = new BindingProperty<int>(
            delegate
            { return this.InitialLotsLimit; },
            delegate(int value)
            { this.InitialLotsLimit = value; });
        CurrentProductsProperty = new BindingProperty<List<TradeProductInfo>>(
            delegate
            { return this.CurrentProducts; },
            delegate(List<TradeProductInfo> value)
            { this.CurrentProducts = value; });
        _marketsMap = new Dictionary<long, MarketData>();
    }

    public void Dealloc()
    {
        _marketsMap.Clear();
        _marketsMap = null;
        CurrentMarket = null;
    }
    
  #region Bindables
    [Bindable]
    public virtual MarketData CurrentMarket
    {
        get; set;
    }

	[Bindable]
	public virtual List<ExtendedBaseInfo> PlayerBases
	{
		get
		{
			// A new list is built on every read, with one entry per base of the shown player, in
			// the same order.
			var allBases = new List<ExtendedBaseInfo>();
	
			foreach (var playerBase in BaseView2.ShownPlayer.Bases) 
			{
				var marketSwitchableEntity = playerBase.GetBuildingByType(EntityType.Market) as IReadonlySwitchableBuildingModel;

		
				allBases.Add (new ExtendedBaseInfo(playerBase));            
			}
	
			return allBases;
			
		}
		set
		{

		}
	}

	[Bindable]
	public virtual ExtendedBaseInfo CurrentBase
	{
		get; set;
	}

	[Bindable]
	public virtual int InitialLotsLimit
	{
		get 
		{
			// With no base chosen the limit is 0. Otherwise TradeController supplies it for the
			// shown player and the current base.
			if (CurrentBase == null) return 0;	
			return TradeController.GetLotsLimit(BaseView2.ShownPlayer.Id, CurrentBase.id);
		}
		set
		{

		}
	}

	private int _availiableExtraLots;

	[Bindable]
	public virtual int AvailiableExtraLots
	{
		get { return _availiableExtraLots; }
		set { _availiableExtraLots = value; }
	}

	private int _autoSlotsLimit;
	
	[Bindable]
	public virtual int AutoSlotsLimit
	{
		get { return _autoSlotsLimit; }
		set { _autoSlotsLimit = value; }
	}

	[Bindable]
	public virtual int AutoSlotsCount
	{
		get; set;
	}

	[Bindable]
	public virtual int SellingSlotsCount
	{
		get; set;
	}

	[Bindable]
	public virtual int LocalMarketLotsCount
	{
		get; set;
	}

	[Bindable]
	public virtual int GlobalMarketLotsCount
	{
		get; set;
	}

	[Bindable]
	public virtual MarketConfig Config
	{
		get
		{
			return MarketConfig.Instance;
		}
		set
		{

		}
	}

	[Bindable]
	public virtual List<TradeProductInfo> CurrentProducts
	{
		get; set;
	}

    #region Resources
    private EntityType _selectedResource;
	[Bindable]
	public virtual EntityType selectedResource
	{
		get
		{
            return _selectedResource;
		}
		// Setting the resource also refreshes its sprite name and its localized title, whose key
		// is built as weapons_, then the entity name, then _TITLE.
		set
		{
		    _selectedResource = value;
            selectedResourceSpriteName = AtlasManager.GetEntityPicName(value, true);
            selectedResourceLocalizedName = AstroLordsLocalization.getValue("weapons" + "_" + Entity.EntityTypeToName(value) + "_" + "TITLE");
		}
	}

    [Bindable]
    public virtual string selectedResourceSpriteName { get; set; }

    [Bindable]
    public virtual string selectedResourceLocalizedName { get; set; }

    [Bindable]
    public virtual string currentBaseSpriteName { get; set; }

    [Bindable]
    public virtual bool IsAllProductFilterEnabled { get; set; }
    #endregion Resources
	#endregion Bindables

  #region Property
    public PredicatesCollection CurrBaseMacrosContainer
    {
        get
        {
            // Requires CurrentBase; reading this while no base is set throws a null reference
            // error.
            return new PredicatesCollection().AddBaseId(CurrentBase.id);
        }
    }

    #endregion Property

	public int getMarketCapacityBySelectedResource()
	{
		// Capacity is looked up by the selected resource's category, for the shown player and the
		// current base. It also needs CurrentBase to be set.
		return TradeController.GetLotCapacity(BaseView2.ShownPlayer.Id, CurrentBase.id, Entity.EntityTypeToCategory(selectedResource));
	}
	
	private Dictionary<long, MarketData> _marketsMap;

	/// <summary>
	/// Creates an empty MarketData the first time a base id is requested, so after construction it
	/// returns null only once Dealloc has run.
	/// </summary>
	public MarketData getMarketByBase(long baseId)
	{
		if (_marketsMap == null)
			return null;

		if (!_marketsMap.ContainsKey(baseId))
			_marketsMap.Add(baseId, new MarketData());

		return _marketsMap[baseId];
	}


	public void ApplyDataToMarkets(CommandData commandData)
	{
		// Expects a "data" array with one entry per base, each carrying a baseId. Each entry is
		// applied to that base's market, which is created if it is new.
		var basesData = commandData.GetArray("data");
		foreach (CommandData baseData in basesData)
		{
			var market = getMarketByBase(baseData.GetInt("baseId"));
			if (market != null)
				market.ApplyCommandData(baseData);
		}
	}

	/// <summary>
	/// Appends the lot to the list for its type, creating that list on first use.
	/// </summary>
	public void AddElementToMap<T>(Dictionary<EntityType, List<T>> outMap, T element, EntityType type) where T : BaseTradeLotInfo
	{
		if (!outMap.ContainsKey(type))
			outMap.Add(type, new List<T>());

		outMap[type].Add(element);
	}
}
