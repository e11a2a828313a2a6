/*
 * Extends TradeModel so that every settable market property stores the value in the base and then
 * reports itself and the property name through Binding.dataModelChanged. These properties range
 * from the current market and player bases to lot and slot counters, resource selection and
 * filters. Each setter works alone: nothing compares old and new values, checks ranges or updates
 * related counters, and no assigned object is linked back to the model.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Account;
using AstroLords.Domain.Base;
using AstroLords.Domain;
using AstroLords.UI.Oort;
using NLog;
using System;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingTradeModel : TradeModel
{

	public BindingTradeModel () : base()
	{


	}

	public override MarketData CurrentMarket { set
	{
		base.CurrentMarket = value;
		Binding.dataModelChanged (this, "CurrentMarket");
	} }

	public override List<ExtendedBaseInfo> PlayerBases { set
	{
		base.PlayerBases = value;
		Binding.dataModelChanged (this, "PlayerBases");
	} }

	public override ExtendedBaseInfo CurrentBase { set
	{
		// CurrentBase is not checked against PlayerBases, so a base missing from that list is
		// stored as given.
		base.CurrentBase = value;
		Binding.dataModelChanged (this, "CurrentBase");
	} }

	public override int InitialLotsLimit { set
	{
		// InitialLotsLimit and AvailiableExtraLots are reported separately. Any total of the two
		// is not computed here.
		base.InitialLotsLimit = value;
		Binding.dataModelChanged (this, "InitialLotsLimit");
	} }

	public override int AvailiableExtraLots { set
	{
		base.AvailiableExtraLots = value;
		Binding.dataModelChanged (this, "AvailiableExtraLots");
	} }

	public override int AutoSlotsLimit { set
	{
		base.AutoSlotsLimit = value;
		Binding.dataModelChanged (this, "AutoSlotsLimit");
	} }

	public override int AutoSlotsCount { set
	{
		// AutoSlotsCount is not bounded by AutoSlotsLimit. For example, a count of 4 under a limit
		// of 3 is stored and reported unchanged.
		base.AutoSlotsCount = value;
		Binding.dataModelChanged (this, "AutoSlotsCount");
	} }

	public override int SellingSlotsCount { set
	{
		base.SellingSlotsCount = value;
		Binding.dataModelChanged (this, "SellingSlotsCount");
	} }

	public override int LocalMarketLotsCount { set
	{
		base.LocalMarketLotsCount = value;
		Binding.dataModelChanged (this, "LocalMarketLotsCount");
	} }

	public override int GlobalMarketLotsCount { set
	{
		base.GlobalMarketLotsCount = value;
		Binding.dataModelChanged (this, "GlobalMarketLotsCount");
	} }

	public override MarketConfig Config { set
	{
		base.Config = value;
		Binding.dataModelChanged (this, "Config");
	} }

	public override List<TradeProductInfo> CurrentProducts { set
	{
		// A new list replaces the old reference. Edits made to the list itself do not pass through
		// here.
		base.CurrentProducts = value;
		Binding.dataModelChanged (this, "CurrentProducts");
	} }

	public override EntityType selectedResource { set
	{
		// Selecting a resource reports only selectedResource. Its sprite name and localized name
		// below have their own setters and notices.
		base.selectedResource = value;
		Binding.dataModelChanged (this, "selectedResource");
	} }

	public override string selectedResourceSpriteName { set
	{
		base.selectedResourceSpriteName = value;
		Binding.dataModelChanged (this, "selectedResourceSpriteName");
	} }

	public override string selectedResourceLocalizedName { set
	{
		base.selectedResourceLocalizedName = value;
		Binding.dataModelChanged (this, "selectedResourceLocalizedName");
	} }

	public override string currentBaseSpriteName { set
	{
		base.currentBaseSpriteName = value;
		Binding.dataModelChanged (this, "currentBaseSpriteName");
	} }

	public override bool IsAllProductFilterEnabled { set
	{
		// A repeated true or false still sends a notice, since the current value is never
		// compared.
		base.IsAllProductFilterEnabled = value;
		Binding.dataModelChanged (this, "IsAllProductFilterEnabled");
	} }

}

}
