/*
 * Extends DiplomacyModel so that each settable diplomacy property, from config and statistics to
 * wars, unions, bases and slot limits, stores the new value in the base and then names itself and
 * the property to Binding.dataModelChanged. The store always happens before the notice, so the
 * base already holds the new value when the notice goes out. None of these setters compares old
 * and new values or links an assigned object to this model, unlike
 * BindingScienceModel.set_scienceStore.
 */
using NLog;
using Staticdata.Diplomacy;
using ClientCommon.ErrorHandling;
using ClientCommon.Profile;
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

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_config(DiplomacyConfig value)
	{
		base.config = value;
		Binding.dataModelChanged (this, "config");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_statistics(MissionsStatistics value)
	{
		base.statistics = value;
		Binding.dataModelChanged (this, "statistics");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_spies(int value)
	{
		// There is no range check: a negative or repeated spy count is stored and reported like
		// any other.
		base.spies = value;
		Binding.dataModelChanged (this, "spies");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_agressions(List<AgressionInfo> value)
	{
		base.agressions = value;
		Binding.dataModelChanged (this, "agressions");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_wars(List<WarInfo> value)
	{
		base.wars = value;
		// Only "wars" is reported here. WarsCount has its own setter and is neither updated nor
		// reported by this one.
		Binding.dataModelChanged (this, "wars");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_unions(List<UnionInfo> value)
	{
		base.unions = value;
		Binding.dataModelChanged (this, "unions");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_unionOffers(List<UnionOfferInfo> value)
	{
		base.unionOffers = value;
		Binding.dataModelChanged (this, "unionOffers");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_bases(List<ExtendedBaseInfo> value)
	{
		base.bases = value;
		Binding.dataModelChanged (this, "bases");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_conflicts(List<WarInfo> value)
	{
		// This uses the same WarInfo element type as wars but is a separate property with its own
		// notice.
		base.conflicts = value;
		Binding.dataModelChanged (this, "conflicts");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_warSlotsLimit(int value)
	{
		// The three war-slot setters are independent. Setting the science or bonus part does not
		// report warSlotsLimit.
		base.warSlotsLimit = value;
		Binding.dataModelChanged (this, "warSlotsLimit");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_warSlotsLimitByScience(int value)
	{
		base.warSlotsLimitByScience = value;
		Binding.dataModelChanged (this, "warSlotsLimitByScience");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_warSlotsLimitBonus(string value)
	{
		// Unlike the other limits this one is a string, stored and reported without parsing.
		base.warSlotsLimitBonus = value;
		Binding.dataModelChanged (this, "warSlotsLimitBonus");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_unionsAndPropositionsCount(int value)
	{
		base.unionsAndPropositionsCount = value;
		Binding.dataModelChanged (this, "unionsAndPropositionsCount");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_unionNumLimit(int value)
	{
		base.unionNumLimit = value;
		Binding.dataModelChanged (this, "unionNumLimit");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_freeUnionSlots(int value)
	{
		// The value is stored as given. Nothing here derives it from unionNumLimit and
		// unionsAndPropositionsCount.
		base.freeUnionSlots = value;
		Binding.dataModelChanged (this, "freeUnionSlots");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_raidSlotsLimit(int value)
	{
		base.raidSlotsLimit = value;
		Binding.dataModelChanged (this, "raidSlotsLimit");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_espionageSlotsLimit(int value)
	{
		base.espionageSlotsLimit = value;
		Binding.dataModelChanged (this, "espionageSlotsLimit");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_WarsCount(int value)
	{
		base.WarsCount = value;
		Binding.dataModelChanged (this, "WarsCount");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_ConflictsCount(int value)
	{
		base.ConflictsCount = value;
		Binding.dataModelChanged (this, "ConflictsCount");
	}

}

}
