/*
 * Extends ExtendedHangarModel so that each assignment stores the value and then reports the
 * property by name with this model. currentLord alone is also linked: the outgoing lord is handed
 * to Binding.setParentReference with no owner, and the incoming one with this model and
 * "currentLord", the owner and name that a binding lord passes on when its level changes. Lords
 * placed in hangarInfo or lordsOnBase get no such link from this class.
 */
using UnityEngine;
using NLog;
using Staticdata.Profile;
using Staticdata.Science;
using Datatypes.Staticdata;
using ClientCommon.Hangar;
using Staticdata.Common;
using AstroLords.Domain.Auction;
using AstroLords.Domain.Market;
using ClientCommon.Store;
using AstroLords.Domain;
using AstroLords.Domain.Map;
using AstroLords.Domain.Research;
using AstroLords.Domain.Research.Buff;
using AstroLords.Domain.Base;
using AstroLords.Domain.Account;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Missions;
using System;
using System.Collections.Generic;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.Hangar;
using AstroLords.Domain.Hangar.Influence;
using AstroLords.Domain.Profile;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingExtendedHangarModel : ExtendedHangarModel
{

	public BindingExtendedHangarModel () : base()
	{


	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_hangarInfo(List<LordInfo> value)
	{
		// Only the replaced list is reported. Its lords are not linked to the hangar by this
		// setter.
		base.hangarInfo = value;
		Binding.dataModelChanged (this, "hangarInfo");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_lordsOnBase(List<LordInfo> value)
	{
		base.lordsOnBase = value;
		Binding.dataModelChanged (this, "lordsOnBase");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_storeInfo(StoreInfo value)
	{
		base.storeInfo = value;
		Binding.dataModelChanged (this, "storeInfo");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_storageStruct(StorageStruct value)
	{
		base.storageStruct = value;
		Binding.dataModelChanged (this, "storageStruct");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_currentLord(LordInfo value)
	{
		// The old lord is read before the base field is overwritten, because afterwards it could
		// no longer be reached.
		object parent = base.currentLord;
		// Clearing runs before attaching, so if the same lord is assigned again, the attaching
		// call is the last one made on it.
		Binding.setParentReference (parent, null, null);
		Binding.setParentReference (value, this, "currentLord");
		base.currentLord = value;
		// The notice goes out last, after the link and the stored value are both in place.
		Binding.dataModelChanged (this, "currentLord");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_formatedServerTime(string value)
	{
		base.formatedServerTime = value;
		Binding.dataModelChanged (this, "formatedServerTime");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_CurrentBaseInfo(BaseInfo value)
	{
		base.CurrentBaseInfo = value;
		Binding.dataModelChanged (this, "CurrentBaseInfo");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_CurrentStarBase(StarBaseInfo value)
	{
		base.CurrentStarBase = value;
		Binding.dataModelChanged (this, "CurrentStarBase");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_IsMoreThanOneBase(bool value)
	{
		base.IsMoreThanOneBase = value;
		Binding.dataModelChanged (this, "IsMoreThanOneBase");
	}

}

}
