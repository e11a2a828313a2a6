/*
 * Extends ScienceModel so that each assignment stores the value and then reports this model and
 * the property name. scienceStore also moves the owner link: the outgoing store is handed to
 * Binding.setParentReference with no owner, and the incoming one with this model and
 * "scienceStore". That is the owner and name BindingScienceStorageInfo passes on when its studied
 * science changes.
 */
using Staticdata.Science;
using AstroLords.Domain;
using ClientCommon.Hangar;
using Staticdata.Common;
using AstroLords.Domain.Hangar;
using System.Collections.Generic;
using ClientCommon.Account;
using AstroLords.Domain.Account;
using Datatypes.Staticdata.Effect;
using Datatypes.Staticdata.Buff;
using Datatypes.Staticdata;
using System;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingScienceModel : ScienceModel
{

	public BindingScienceModel () : base()
	{


	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_scienceStore(ScienceStorageInfo value)
	{
		// The old store is captured before the base field changes, since it is unreachable
		// afterwards.
		object parent = base.scienceStore;
		// Clearing precedes attaching, so reassigning the same store ends with the attaching call.
		Binding.setParentReference (parent, null, null);
		Binding.setParentReference (value, this, "scienceStore");
		base.scienceStore = value;
		Binding.dataModelChanged (this, "scienceStore");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_allSciencesPointValue(float value)
	{
		// The float is stored as given. NaN or negative values are not filtered.
		base.allSciencesPointValue = value;
		Binding.dataModelChanged (this, "allSciencesPointValue");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_findedBuffs(List<SortedBuffsContainer> value)
	{
		base.findedBuffs = value;
		Binding.dataModelChanged (this, "findedBuffs");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_isAccelerateScience(bool value)
	{
		base.isAccelerateScience = value;
		Binding.dataModelChanged (this, "isAccelerateScience");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_acceleratedScienceValue(int value)
	{
		base.acceleratedScienceValue = value;
		Binding.dataModelChanged (this, "acceleratedScienceValue");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_isPremuim(bool value)
	{
		base.isPremuim = value;
		Binding.dataModelChanged (this, "isPremuim");
	}

}

}
