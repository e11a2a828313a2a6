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

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_lots(List<LotInfo> value)
	{
		// Changing the existing list in place does not pass through here, so only a newly assigned
		// list is reported.
		base.lots = value;
		Binding.dataModelChanged (this, "lots");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_lotInfo(LotInfo value)
	{
		base.lotInfo = value;
		Binding.dataModelChanged (this, "lotInfo");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_lotBidInfo(LotBidInfo value)
	{
		base.lotBidInfo = value;
		Binding.dataModelChanged (this, "lotBidInfo");
	}

}

}
