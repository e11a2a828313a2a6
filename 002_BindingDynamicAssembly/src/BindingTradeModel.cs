/*
 * Extends TradeModel so that every settable market property stores the value in the base and then
 * reports itself and the property name through Binding.dataModelChanged. These properties range
 * from the current market and player bases to lot and slot counters, resource selection and
 * filters. Each setter works alone: nothing compares old and new values, checks ranges or updates
 * related counters, and no assigned object is linked back to the model.
 */
using UnityEngine;
using System.Collections.Generic;
using ClientCommon.ErrorHandling;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Account;
using AstroLords.Domain.Base;
using AstroLords.Domain;
using AstroLords.UI.Oort;
using NLog;
using Datatypes.Staticdata;
using System;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingTradeModel : TradeModel
{

	public BindingTradeModel () : base()
	{


	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_CurrentMarket(MarketData value)
	{
		base.CurrentMarket = value;
		Binding.dataModelChanged (this, "CurrentMarket");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_PlayerBases(List<ExtendedBaseInfo> value)
	{
		base.PlayerBases = value;
		Binding.dataModelChanged (this, "PlayerBases");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_CurrentBase(ExtendedBaseInfo value)
	{
		// CurrentBase is not checked against PlayerBases, so a base missing from that list is
		// stored as given.
		base.CurrentBase = value;
		Binding.dataModelChanged (this, "CurrentBase");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_InitialLotsLimit(int value)
	{
		// InitialLotsLimit and AvailiableExtraLots are reported separately. Any total of the two
		// is not computed here.
		base.InitialLotsLimit = value;
		Binding.dataModelChanged (this, "InitialLotsLimit");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_AvailiableExtraLots(int value)
	{
		base.AvailiableExtraLots = value;
		Binding.dataModelChanged (this, "AvailiableExtraLots");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_AutoSlotsLimit(int value)
	{
		base.AutoSlotsLimit = value;
		Binding.dataModelChanged (this, "AutoSlotsLimit");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_AutoSlotsCount(int value)
	{
		// AutoSlotsCount is not bounded by AutoSlotsLimit. For example, a count of 4 under a limit
		// of 3 is stored and reported unchanged.
		base.AutoSlotsCount = value;
		Binding.dataModelChanged (this, "AutoSlotsCount");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_SellingSlotsCount(int value)
	{
		base.SellingSlotsCount = value;
		Binding.dataModelChanged (this, "SellingSlotsCount");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_LocalMarketLotsCount(int value)
	{
		base.LocalMarketLotsCount = value;
		Binding.dataModelChanged (this, "LocalMarketLotsCount");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_GlobalMarketLotsCount(int value)
	{
		base.GlobalMarketLotsCount = value;
		Binding.dataModelChanged (this, "GlobalMarketLotsCount");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_Config(MarketConfig value)
	{
		base.Config = value;
		Binding.dataModelChanged (this, "Config");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_CurrentProducts(List<TradeProductInfo> value)
	{
		// A new list replaces the old reference. Edits made to the list itself do not pass through
		// here.
		base.CurrentProducts = value;
		Binding.dataModelChanged (this, "CurrentProducts");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_selectedResource(EntityType value)
	{
		// Selecting a resource reports only selectedResource. Its sprite name and localized name
		// below have their own setters and notices.
		base.selectedResource = value;
		Binding.dataModelChanged (this, "selectedResource");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_selectedResourceSpriteName(string value)
	{
		base.selectedResourceSpriteName = value;
		Binding.dataModelChanged (this, "selectedResourceSpriteName");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_selectedResourceLocalizedName(string value)
	{
		base.selectedResourceLocalizedName = value;
		Binding.dataModelChanged (this, "selectedResourceLocalizedName");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_currentBaseSpriteName(string value)
	{
		base.currentBaseSpriteName = value;
		Binding.dataModelChanged (this, "currentBaseSpriteName");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_IsAllProductFilterEnabled(bool value)
	{
		// A repeated true or false still sends a notice, since the current value is never
		// compared.
		base.IsAllProductFilterEnabled = value;
		Binding.dataModelChanged (this, "IsAllProductFilterEnabled");
	}

}

}
