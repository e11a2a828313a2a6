/*
 * Holds the auction lot list, the current lot and its bid info as serialized fields exposed
 * through bindable properties; Dealloc clears all three references.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AstroLords.Domain.Auction;

[Serializable]
public class AuctionModel : IBindable, IModelBindable, IDealloc
{
	[SerializeField]
	private LotBidInfo _lotBidInfo;

	[SerializeField]
	private LotInfo _lotInfo;

	[SerializeField]
	private List<LotInfo> _lots;

	[Bindable]
	public virtual List<LotInfo> lots
	{
		get { return _lots; }
		set { _lots = value; }
	}

	[Bindable]
	public virtual LotInfo lotInfo
	{
		get { return _lotInfo; }
		set { _lotInfo = value; }
	}

	[Bindable]
	public virtual LotBidInfo lotBidInfo
	{
		get { return _lotBidInfo; }
		set { _lotBidInfo = value; }
	}

	public void Dealloc()
	{
		_lotBidInfo = null;
		_lotInfo = null;
		_lots = null;
	}
}
