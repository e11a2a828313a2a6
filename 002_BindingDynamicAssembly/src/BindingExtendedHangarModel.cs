/*
 * Extends ExtendedHangarModel so that each assignment stores the value and then reports the
 * property by name with this model. currentLord alone is also linked: the outgoing lord is handed
 * to Binding.setParentReference with no owner, and the incoming one with this model and
 * "currentLord", the owner and name that a binding lord passes on when its level changes. Lords
 * placed in hangarInfo or lordsOnBase get no such link from this class.
 */
using UnityEngine;
using NLog;
using AstroLords.Domain.Auction;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Account;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Missions;
using System;
using System.Collections.Generic;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.Hangar;
using AstroLords.Domain.Profile;

namespace BindingDynamicAssembly
{
[Serializable]
public class BindingExtendedHangarModel : ExtendedHangarModel
{

	public BindingExtendedHangarModel () : base()
	{


	}

	public override List<LordInfo> hangarInfo { set
	{
		// Only the replaced list is reported. Its lords are not linked to the hangar by this
		// setter.
		base.hangarInfo = value;
		Binding.dataModelChanged (this, "hangarInfo");
	} }

	public override List<LordInfo> lordsOnBase { set
	{
		base.lordsOnBase = value;
		Binding.dataModelChanged (this, "lordsOnBase");
	} }

	public override StoreInfo storeInfo { set
	{
		base.storeInfo = value;
		Binding.dataModelChanged (this, "storeInfo");
	} }

	public override StorageStruct storageStruct { set
	{
		base.storageStruct = value;
		Binding.dataModelChanged (this, "storageStruct");
	} }

	public override LordInfo currentLord { set
	{
		// The old lord is unlinked before the base field is overwritten, because afterwards it could
		// no longer be reached.
		// Clearing runs before attaching, so if the same lord is assigned again, the attaching
		// call is the last one made on it.
		Binding.setParentReference (base.currentLord, null, null);
		Binding.setParentReference (value, this, "currentLord");
		base.currentLord = value;
		// The notice goes out last, after the link and the stored value are both in place.
		Binding.dataModelChanged (this, "currentLord");
	} }

	public override string formatedServerTime { set
	{
		base.formatedServerTime = value;
		Binding.dataModelChanged (this, "formatedServerTime");
	} }

	public override BaseInfo CurrentBaseInfo { set
	{
		base.CurrentBaseInfo = value;
		Binding.dataModelChanged (this, "CurrentBaseInfo");
	} }

	public override StarBaseInfo CurrentStarBase { set
	{
		base.CurrentStarBase = value;
		Binding.dataModelChanged (this, "CurrentStarBase");
	} }

	public override bool IsMoreThanOneBase { set
	{
		base.IsMoreThanOneBase = value;
		Binding.dataModelChanged (this, "IsMoreThanOneBase");
	} }

}

}
