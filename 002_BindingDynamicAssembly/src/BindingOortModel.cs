/*
 * Extends OortModel so that each assigned filter, radar, sector, statistics or base value is
 * stored first and then reported by property name with this model as the source.
 */
using NLog;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Diplomacy;
using AstroLords.UI;
using AstroLords.Domain.Base;
using System.Collections.Generic;
using System;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingOortModel : OortModel
{

	public BindingOortModel () : base()
	{


	}

	public override FilterOortBasesFlags filterFlag { set
	{
		// The flags value is stored whole. Combining or clearing flags is left to the caller, and
		// each assignment sends one notice.
		base.filterFlag = value;
		Binding.dataModelChanged (this, "filterFlag");
	} }

	public override List<DiplomacyBaseInfo> allBasesWithMySpies { set
	{
		base.allBasesWithMySpies = value;
		Binding.dataModelChanged (this, "allBasesWithMySpies");
	} }

	public override RadarInfo currentRadar { set
	{
		base.currentRadar = value;
		Binding.dataModelChanged (this, "currentRadar");
	} }

	public override RadarSectorInfo selectedSector { set
	{
		base.selectedSector = value;
		Binding.dataModelChanged (this, "selectedSector");
	} }

	public override EspionageBaseStatistics espionageStatistics { set
	{
		base.espionageStatistics = value;
		Binding.dataModelChanged (this, "espionageStatistics");
	} }

	public override DiplomacyBaseInfo currentBase { set
	{
		// The selected base is not linked back to this model, so this setter reports only its
		// replacement, not changes made inside it.
		base.currentBase = value;
		Binding.dataModelChanged (this, "currentBase");
	} }

}

}
