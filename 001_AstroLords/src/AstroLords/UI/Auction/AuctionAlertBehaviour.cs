/*
 * Shows or hides the outbid warning and win markers from the auction service's statistics,
 * refreshing once when enabled and again on each auction-change event until disabled.
 */
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Auction
{
	public class AuctionAlertBehaviour : MonoBehaviour
	{
		[SerializeField]
		private GameObject _warningObject;

		[SerializeField]
		private GameObject _winObject;

		[SerializeField]
		private UITable _table;

		public void OnEnable()
		{
			AuctionService.OnAuctionChange += OnUpdate;
			OnUpdate();
		}

		public void OnDisable()
		{
			AuctionService.OnAuctionChange -= OnUpdate;
		}

		private void OnUpdate()
		{
			GameObjectUtils.setActive(_warningObject, AuctionService.instance.statistics.outBid);
			GameObjectUtils.setActive(_winObject, AuctionService.instance.statistics.win);
			// Toggling the markers changes the table's layout, so the table is repositioned
			// whenever one is assigned.
			if (_table != null)
			{
				_table.Reposition();
			}
		}
	}
}
