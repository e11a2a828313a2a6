/*
 * Extends AuctionModel so that replacing its lot list, selected lot or bid info notifies the
 * binding system with this model and the property name.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain.Auction;
using System;

namespace BindingDynamicAssembly
{

[Serializable]
public class BindingAuctionModel : AuctionModel
{

	public BindingAuctionModel () : base()
	{


	}

	public override List<LotInfo> lots { set
	{
		// Changing the existing list in place does not pass through here, so only a newly assigned
		// list is reported.
		base.lots = value;
		Binding.dataModelChanged (this, "lots");
	} }

	public override LotInfo lotInfo { set
	{
		base.lotInfo = value;
		Binding.dataModelChanged (this, "lotInfo");
	} }

	public override LotBidInfo lotBidInfo { set
	{
		base.lotBidInfo = value;
		Binding.dataModelChanged (this, "lotBidInfo");
	} }

}

}
