/*
 * Extends OortModel so that each assigned filter, radar, sector, statistics or base value is
 * stored first and then reported by property name with this model as the source.
 */
using Staticdata.Science;
using NLog;
using AstroLords.Domain;
using AstroLords.Domain.Map;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Diplomacy;
using AstroLords.UI;
using AstroLords.Domain.Base;
using System.Collections.Generic;
using Math;
using System;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingOortModel : OortModel
{

	public BindingOortModel () : base()
	{


	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_filterFlag(FilterOortBasesFlags value)
	{
		// The flags value is stored whole. Combining or clearing flags is left to the caller, and
		// each assignment sends one notice.
		base.filterFlag = value;
		Binding.dataModelChanged (this, "filterFlag");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_allBasesWithMySpies(List<DiplomacyBaseInfo> value)
	{
		base.allBasesWithMySpies = value;
		Binding.dataModelChanged (this, "allBasesWithMySpies");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_currentRadar(RadarInfo value)
	{
		base.currentRadar = value;
		Binding.dataModelChanged (this, "currentRadar");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_selectedSector(RadarSectorInfo value)
	{
		base.selectedSector = value;
		Binding.dataModelChanged (this, "selectedSector");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_espionageStatistics(EspionageBaseStatistics value)
	{
		base.espionageStatistics = value;
		Binding.dataModelChanged (this, "espionageStatistics");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_currentBase(DiplomacyBaseInfo value)
	{
		// The selected base is not linked back to this model, so this setter reports only its
		// replacement, not changes made inside it.
		base.currentBase = value;
		Binding.dataModelChanged (this, "currentBase");
	}

}

}
