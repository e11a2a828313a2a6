/*
 * Extends ScienceModel so that each assignment stores the value and then reports this model and
 * the property name. scienceStore also moves the owner link: the outgoing store is handed to
 * Binding.setParentReference with no owner, and the incoming one with this model and
 * "scienceStore". That is the owner and name BindingScienceStorageInfo passes on when its studied
 * science changes.
 */
using AstroLords.Domain;
using AstroLords.Domain.Hangar;
using System.Collections.Generic;
using AstroLords.Domain.Account;
using System;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingScienceModel : ScienceModel
{

	public BindingScienceModel () : base()
	{


	}

	public override ScienceStorageInfo scienceStore { set
	{
		// The old store is unlinked before the base field changes, since it is unreachable
		// afterwards.
		// Clearing precedes attaching, so reassigning the same store ends with the attaching call.
		Binding.setParentReference (base.scienceStore, null, null);
		Binding.setParentReference (value, this, "scienceStore");
		base.scienceStore = value;
		Binding.dataModelChanged (this, "scienceStore");
	} }

	public override float allSciencesPointValue { set
	{
		// The float is stored as given. NaN or negative values are not filtered.
		base.allSciencesPointValue = value;
		Binding.dataModelChanged (this, "allSciencesPointValue");
	} }

	public override List<SortedBuffsContainer> findedBuffs { set
	{
		base.findedBuffs = value;
		Binding.dataModelChanged (this, "findedBuffs");
	} }

	public override bool isAccelerateScience { set
	{
		base.isAccelerateScience = value;
		Binding.dataModelChanged (this, "isAccelerateScience");
	} }

	public override int acceleratedScienceValue { set
	{
		base.acceleratedScienceValue = value;
		Binding.dataModelChanged (this, "acceleratedScienceValue");
	} }

	public override bool isPremuim { set
	{
		base.isPremuim = value;
		Binding.dataModelChanged (this, "isPremuim");
	} }

}

}
