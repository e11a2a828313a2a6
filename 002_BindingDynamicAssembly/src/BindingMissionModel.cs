/*
 * Extends MissionModel so that replacing the mission lists, filter flags, statistics or paging
 * values stores the value and reports the property by name with this model.
 */
using AstroLords.Domain.Missions;
using System.Collections.Generic;
using AstroLords.Domain;
using System;

namespace BindingDynamicAssembly
{

[Serializable]
public class BindingMissionModel : MissionModel
{

	public BindingMissionModel () : base()
	{


	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_missions(List<MissionInfo> value)
	{
		base.missions = value;
		Binding.dataModelChanged (this, "missions");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_filterMissionFlag(FilterMissionFlags value)
	{
		base.filterMissionFlag = value;
		Binding.dataModelChanged (this, "filterMissionFlag");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_pageMissions(List<MissionInfo> value)
	{
		// pageMissions is assigned separately from missions, and setting one does not report the
		// other.
		base.pageMissions = value;
		Binding.dataModelChanged (this, "pageMissions");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_statistics(MissionsStatistics value)
	{
		base.statistics = value;
		Binding.dataModelChanged (this, "statistics");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_page(int value)
	{
		// There is no check that page stays within maxPages. For example, page 5 with maxPages 3
		// is stored and reported as given.
		base.page = value;
		Binding.dataModelChanged (this, "page");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_maxPages(int value)
	{
		base.maxPages = value;
		Binding.dataModelChanged (this, "maxPages");
	}

}

}
