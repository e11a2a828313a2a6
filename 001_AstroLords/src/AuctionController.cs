/*
 * Loads auction lots into the model. Init subscribes to the service's update event and requests
 * data behind an optional waiting overlay. The event handler hides the overlay and stores the
 * lots, and OnClose unsubscribes before the base close runs.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain.Auction;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;
using Astrolords.Datatypes;

public class AuctionController : BaseTypeSceneController<AuctionModel, AuctionView>, IPopUpHandler
{
	[SerializeField]
	private WaitingArrowWithBlackout _waiting;

	protected override void Init()
	{
		base.Init();
		AuctionService.OnAuctionUpdate += OnGetAuction;
		UpdateAuction();
	}

	public void UpdateAuction()
	{
		if (_waiting != null)
		{
			_waiting.ShowWaiting();
		}
		AuctionService.instance.GetAuctionData();
	}

	public override void OnClose()
	{
		AuctionService.OnAuctionUpdate -= OnGetAuction;
		base.OnClose();
	}

	public void OnAuctionCloseClick()
	{
		PopUpController.Instance.closePopup();
	}

	private void OnGetAuction(List<LotInfo> lots)
	{
		if (_waiting != null)
		{
			_waiting.Hide();
		}
		// Assigning replaces the whole list in the bindable model property rather than merging
		// lots.
		_model.lots = lots;
	}

	private void onFault(ServiceException exception)
	{
		PopUpController.Instance.showAlertWithMessageKey(exception.ToString());
	}
}
