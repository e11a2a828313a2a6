/*
 * Extends DiplomacyModel so that each settable diplomacy property, from config and statistics to
 * wars, unions, bases and slot limits, stores the new value in the base and then names itself and
 * the property to Binding.dataModelChanged. The store always happens before the notice, so the
 * base already holds the new value when the notice goes out. None of these setters compares old
 * and new values or links an assigned object to this model, unlike
 * BindingScienceModel.set_scienceStore.
 */
using NLog;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Base;
using System.Collections.Generic;
using System;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingDiplomacyModel : DiplomacyModel
{

	public BindingDiplomacyModel () : base()
	{


	}

	public override DiplomacyConfig config { set
	{
		base.config = value;
		Binding.dataModelChanged (this, "config");
	} }

	public override MissionsStatistics statistics { set
	{
		base.statistics = value;
		Binding.dataModelChanged (this, "statistics");
	} }

	public override int spies { set
	{
		// There is no range check: a negative or repeated spy count is stored and reported like
		// any other.
		base.spies = value;
		Binding.dataModelChanged (this, "spies");
	} }

	public override List<AgressionInfo> agressions { set
	{
		base.agressions = value;
		Binding.dataModelChanged (this, "agressions");
	} }

	public override List<WarInfo> wars { set
	{
		base.wars = value;
		// Only "wars" is reported here. WarsCount has its own setter and is neither updated nor
		// reported by this one.
		Binding.dataModelChanged (this, "wars");
	} }

	public override List<UnionInfo> unions { set
	{
		base.unions = value;
		Binding.dataModelChanged (this, "unions");
	} }

	public override List<UnionOfferInfo> unionOffers { set
	{
		base.unionOffers = value;
		Binding.dataModelChanged (this, "unionOffers");
	} }

	public override List<ExtendedBaseInfo> bases { set
	{
		base.bases = value;
		Binding.dataModelChanged (this, "bases");
	} }

	public override List<WarInfo> conflicts { set
	{
		// This uses the same WarInfo element type as wars but is a separate property with its own
		// notice.
		base.conflicts = value;
		Binding.dataModelChanged (this, "conflicts");
	} }

	public override int warSlotsLimit { set
	{
		// The three war-slot setters are independent. Setting the science or bonus part does not
		// report warSlotsLimit.
		base.warSlotsLimit = value;
		Binding.dataModelChanged (this, "warSlotsLimit");
	} }

	public override int warSlotsLimitByScience { set
	{
		base.warSlotsLimitByScience = value;
		Binding.dataModelChanged (this, "warSlotsLimitByScience");
	} }

	public override string warSlotsLimitBonus { set
	{
		// Unlike the other limits this one is a string, stored and reported without parsing.
		base.warSlotsLimitBonus = value;
		Binding.dataModelChanged (this, "warSlotsLimitBonus");
	} }

	public override int unionsAndPropositionsCount { set
	{
		base.unionsAndPropositionsCount = value;
		Binding.dataModelChanged (this, "unionsAndPropositionsCount");
	} }

	public override int unionNumLimit { set
	{
		base.unionNumLimit = value;
		Binding.dataModelChanged (this, "unionNumLimit");
	} }

	public override int freeUnionSlots { set
	{
		// The value is stored as given. Nothing here derives it from unionNumLimit and
		// unionsAndPropositionsCount.
		base.freeUnionSlots = value;
		Binding.dataModelChanged (this, "freeUnionSlots");
	} }

	public override int raidSlotsLimit { set
	{
		base.raidSlotsLimit = value;
		Binding.dataModelChanged (this, "raidSlotsLimit");
	} }

	public override int espionageSlotsLimit { set
	{
		base.espionageSlotsLimit = value;
		Binding.dataModelChanged (this, "espionageSlotsLimit");
	} }

	public override int WarsCount { set
	{
		base.WarsCount = value;
		Binding.dataModelChanged (this, "WarsCount");
	} }

	public override int ConflictsCount { set
	{
		base.ConflictsCount = value;
		Binding.dataModelChanged (this, "ConflictsCount");
	} }

}

}
