/*
 * Fills one auction lot slot and lets the player adjust and submit a bid. Build derives the bid
 * step, the starting bid and its floor from the lot and its last bid. RaiseBid, ReduceBid and
 * OnSubmit then move the bid value. OnApplyClick sends that value to the auction service while a
 * waiting overlay is shown, and passes the overlay's Hide as the completion callback.
 */
using AstroLords.Configs;
using UnityEngine;
using AstroLords.Domain.Auction;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.UI.Auction
{
	public class AuctionDropDownSlotBuilder : UIBuilder
	{
		public UILabel bidLabel;
		public UILabel nameLabel;
		public UITexture avatar;

		public UILabel tritiyLabel;
		public UILabel timeLeftLabel;

		public UILabel ourBidLabel;
		public UILabel auctionerLabel;

		public UISlicedSprite bgSprite;
		public UISlicedSprite bgSprite2;
		public UIImageButton ApplyBtn;
		public UILabel inputLabel;
		public AuctionInputBahaviour input;
		[SerializeField]
		private GameObject _lastAuctioneer;

		[SerializeField]
		private GameObject _baseLotTip;
		[SerializeField]
		private WaitingArrowWithBlackout _makeBetWaiting;

		private int _minBidSteep;
		private int _bidValue;
		private int _minBidValue;
		private LotInfo _lotInfo;
		private Material _avatarMaterial;

		public void Build(LotInfo info)
		{
			// A shared static flag locks the input first; a lot whose last bid is ours unlocks it
			// again below.
			if (AuctionConstants.DoWeHaveOurBet)
			{
				input.DisableObj();
				inputLabel.enabled = false;
			}
			_lotInfo = info;
			tritiyLabel.text = info.tritiy.ToString();
			timeLeftLabel.text = info.timeLeftFormatted;

			ourBidLabel.text = AstroLordsLocalization.getValue("AUCTION_OURBID_LABEL");

			var stepPercentConfigInfo = ConfigController.Instance.auctionConfigByKey("Auction config info");
			// Integer division, e.g. an initial cost of 1000 with a ratio of 10 gives a step of
			// 100; with no previous bid the starting bid is the cost itself, with no step added.
			_minBidSteep = (info.initionalCost/stepPercentConfigInfo.bidStepMinRatioInPercentage);

			_bidValue = (info.initionalCost);
			bidLabel.text = info.initionalCost.ToString();

			avatar.gameObject.SetActive(info.lastBid != null);

			if (info.lastBid != null)
			{
				_baseLotTip.SetActive(false);
				_lastAuctioneer.SetActive(true);
				auctionerLabel.enabled = true;
				bidLabel.text = info.lastBid.bid.ToString();
				// An empty participant name falls back to the current player's name, and the
				// displayed name is then used to fetch the avatar.
				nameLabel.text = string.IsNullOrEmpty(info.lastBid.participant.Name)
					                 ? PlayerModel.CurrPlayer.Name
					                 : info.lastBid.participant.Name;

				AvatarDownloadService.instance.GetAvatarTextureByName(nameLabel.text, OnDownloadAvatar);

				if (info.lastBid.isMyOne)
				{
					bgSprite.color = AuctionConstants.myBodySectionColor;
					ourBidLabel.text = AstroLordsLocalization.getValue("AUCTION_RAISEBID_LABEL");
					input.EnableObj();
					inputLabel.enabled = true;
				}
				// With a previous bid of 1500 and a ratio of 10 the step becomes 150 and the
				// starting bid 1650, which also becomes the floor for ReduceBid.
				_minBidSteep = (info.lastBid.bid/stepPercentConfigInfo.bidStepMinRatioInPercentage);
				_bidValue = (info.lastBid.bid + _minBidSteep);
			}
			else
			{
				_baseLotTip.SetActive(true);
				_lastAuctioneer.SetActive(false);
			}

			_minBidValue = _bidValue;
			CheckOnLenghtOfInput(_bidValue.ToString());
			inputLabel.text = _bidValue.ToString();

		}

		public void ChangeTime(string time)
		{
			timeLeftLabel.text = time;
		}

		public void RaiseBid()
		{
			_bidValue += _minBidSteep;
			CheckOnLenghtOfInput(_bidValue.ToString());
			inputLabel.text = _bidValue.ToString();
		}

		/// <summary>
		/// Clamps to the floor set at the end of Build, so the bid cannot drop below its starting
		/// value; RaiseBid has no upper limit.
		/// </summary>
		public void ReduceBid()
		{
			_bidValue -= _minBidSteep;
			if (_bidValue < _minBidValue)
			{
				_bidValue = _minBidValue;
			}
			CheckOnLenghtOfInput(_bidValue.ToString());
			inputLabel.text = _bidValue.ToString();
		}

		/// <summary>
		/// Text that does not parse as an integer leaves the current bid unchanged.
		/// </summary>
		public void OnSubmit(string input)
		{
			CheckOnLenghtOfInput(input);
			int bid;
			if (int.TryParse(input, out bid))
			{
				_bidValue = bid;
			}
		}

		public void OnApplyClick()
		{
			int bid;
			// The label text is preferred over the stored value when it parses, so typed edits are
			// what gets sent.
			if (int.TryParse(inputLabel.text, out bid))
			{
				_bidValue = bid;
			}
			_makeBetWaiting.ShowWaiting();
			AuctionService.instance.MakeBid(_lotInfo, _bidValue, _makeBetWaiting.Hide);
		}

		/// <summary>
		/// Values longer than five characters are drawn at scale 18 instead of 22.
		/// </summary>
		private void CheckOnLenghtOfInput(string input)
		{
			if (input.Length > 5)
			{
				inputLabel.transform.localScale = new Vector3(18, 18, 1);
			}
			else
			{
				inputLabel.transform.localScale = new Vector3(22, 22, 1);
			}
		}

		private void OnDownloadAvatar(Texture texture, string avatarOwnerName)
        {
            // if we close popup when loading textures - this callback comes wtth null avatar reference on close
            if (this==null || avatar == null)
            {
                return;
            }
			// The material is created once per slot and reused for later avatar downloads.
			if (_avatarMaterial == null)
			{
				_avatarMaterial = new Material(avatar.shader);
			}
			avatar.material = _avatarMaterial;
            avatar.mainTexture = texture;
                avatar.MarkAsChanged();
                avatar.Update();
		}
	}
}
