/*
 * Lists the auction popup's objects for the base view and opens that popup only once the "auction"
 * science is studied at level 1, otherwise showing an alert instead.
 */
using AstroLords.Services;
using UnityEngine;
using System;

[Serializable]
public class AuctionView : BaseView
{
	public GameObject[] auctionObjects;

	public override void Dealloc()
	{
	}

	public override GameObject[] getViewObjects
	{
		get { return auctionObjects; }
	}

	public static void Show()
	{
		if (!ScienceService.instance.Storage.IsScienceStudied("auction", 1))
		{
			PopUpController.Instance.showAlertWithMessageKey("AUCTION_NOT_ENABLED");
			return;
		}
		PopUpController.Instance.showPopUp("Auction/AuctionPopup");
	}
}
