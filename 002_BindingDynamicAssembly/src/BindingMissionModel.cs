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

	public override List<MissionInfo> missions { set
	{
		base.missions = value;
		Binding.dataModelChanged (this, "missions");
	} }

	public override FilterMissionFlags filterMissionFlag { set
	{
		base.filterMissionFlag = value;
		Binding.dataModelChanged (this, "filterMissionFlag");
	} }

	public override List<MissionInfo> pageMissions { set
	{
		// pageMissions is assigned separately from missions, and setting one does not report the
		// other.
		base.pageMissions = value;
		Binding.dataModelChanged (this, "pageMissions");
	} }

	public override MissionsStatistics statistics { set
	{
		base.statistics = value;
		Binding.dataModelChanged (this, "statistics");
	} }

	public override int page { set
	{
		// There is no check that page stays within maxPages. For example, page 5 with maxPages 3
		// is stored and reported as given.
		base.page = value;
		Binding.dataModelChanged (this, "page");
	} }

	public override int maxPages { set
	{
		base.maxPages = value;
		Binding.dataModelChanged (this, "maxPages");
	} }

}

}
