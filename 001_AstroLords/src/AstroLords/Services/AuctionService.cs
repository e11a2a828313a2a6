/*
 * Keeps a local copy of the auction lots and the player's standing in them, and moves the player's
 * credits and tritium as bids, outbids and wins happen. GetAuctionData sends the fetch request.
 * onGetAuctionResponse stores the lots, finds the soonest-expiring lot and the player's own lot,
 * and schedules the next refresh. Update then refetches when that lot expires or the generation
 * time passes. The _isLoading flag stops repeated requests until a reply or a failure clears it.
 * Static events tell listeners about bid results and refreshed lots.
 */
using System;
using System.Collections.Generic;
using AstroLords.Commands;
using AstroLords.Commands.Auction;
using AstroLords.Configs;
using AstroLords.Domain.Auction;
using AstroLords.Player;
using AstroLords.Notifications;
using Astrolords.Datatypes;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Services
{
    public class AuctionService : BaseService<AuctionService>
    {
        /// <summary>
        /// Static hooks shared by every listener. OnMakeBid gets the server's bid reply, and
        /// OnAuctionUpdate and OnAuctionChange fire after each successful fetch.
        /// </summary>
        public static Action<AuctionMakeBidResponse> OnMakeBid = null;
        public static Action<List<LotInfo>> OnAuctionUpdate;
        public static Action OnAuctionChange;

        List<LotInfo> _lots;
        Dictionary<string, LotInfo> _lotsMap;
        /// <summary>
        /// Starts at long.MaxValue so Update never triggers a generation refresh before the first
        /// reply or failure sets a real tick. The first fetch must therefore come from a direct
        /// GetAuctionData call.
        /// </summary>
        long _nextGeneration = long.MaxValue;
        private AuctionStatistics _statistics;
        /// <summary>
        /// The lot whose last bid is the player's. Its bid amount is refunded when the player bids
        /// again.
        /// </summary>
        private LotInfo _userLot;
        private LotInfo _shorterLot;
        /// <summary>
        /// Lot id of the player's most recent bid. A win notification adds tritium only when it
        /// matches this.
        /// </summary>
        private string _lastPlayerBidId;
        private bool _isLoading = false;
        /// <summary>
        /// Only one pending bid is tracked. A second MakeBid before the reply overwrites this
        /// callback and the lot id below.
        /// </summary>
        private Action _onMakeBidResponse;
        private string _makeBidLotId;

        public override void Init()
        {
            base.Init();

            _lotsMap = new Dictionary<string, LotInfo>();
            _statistics = new AuctionStatistics();
			NotificationManager.NotificationReceived += OnOutBidLot;
            
            // The win handler is registered on the next frame and unregistered the same way in
            // Destroy, so registration and removal keep the same timing.
            MonoBehaviourInstance.ExecuteAtNextFrame(() => 
            {
                CommandProcessor.Instance.RegisterHandler(ServerCommand.AuctionWinNotification, new CommandHandler<AuctionWinNotification>(OnWinLot));

            });

        }

        public override void Dealloc()
        {
            Destroy();
            base.Dealloc();
        }

        public void Destroy()
        {
            NotificationManager.NotificationReceived -= OnOutBidLot;
            
            MonoBehaviourInstance.ExecuteAtNextFrame(() => 
            {
                CommandProcessor.Instance.UnregisterHandler(ServerCommand.AuctionWinNotification);

            });
        }

        protected override void Update()
        {
            base.Update();

            // While a fetch is in flight, neither expiry check runs, so each reply or failure
            // allows at most one new round of requests.
            if (_isLoading)
                return;

            // Example: a lot with expireAt 500 and a ServerTick of 501 triggers a refetch, which
            // recalculates the soonest lot from the new list.
            if (_shorterLot != null
                && _shorterLot.expireAt < AppGlobalVariables.ServerTick)
            {
                _isLoading = true;
                this.GetAuctionData();
            }

            if (_nextGeneration < AppGlobalVariables.ServerTick)
            {
                _isLoading = true;
                this.GetAuctionData();
            }
        }

        public void GetAuctionData()
        {
            // The flags are cleared when the request is sent. OnWinLot and OnOutBidLot set them
            // after calling this method, so their values last until the next fetch starts.
            this._statistics.outBid = false;
            this._statistics.win = false;
            AppService.AuctionService.GetAuctionCommand().AddResponder<AuctionGetCommandResponse>(onGetAuctionResponse, onGetAuctionFail);
        }

        public void MakeBid(LotInfo lot, int lotBid, Action onResponse)
        {
            // When this constant is set, the player may bid only on a lot where their bid is
            // already the last one.
            if (AuctionConstants.DoWeHaveOurBet)
            {
                if (lot.lastBid == null || !lot.lastBid.isMyOne)
                {
                    PopUpController.Instance.showAlertWithMessageKey("AUCTION_CANT_BID_ALERT");
                    
                    // The callback still runs on a refused bid, so the caller is notified the same
                    // way as after a server reply.
                    if (onResponse != null)
                    {
                        onResponse();
                    }
                    
                    return;
                }
            }

            _onMakeBidResponse = onResponse;
            _makeBidLotId = lot.lotId;
            AppService.AuctionService.MakeBidCommand(lot.lotId, lotBid).AddResponder<AuctionMakeBidResponse>(OnBidSuccess, OnBidFail);
        }

        private void onGetAuctionFail(ServiceException exception)
        {
            // The next try waits one lot generation interval, as after a reply.
            this._shorterLot = null;
            _nextGeneration = ConfigController.Instance.auctionConfigByKey("Auction config info").lotGenerationTimeInterval + AppGlobalVariables.ServerTick;
            this._isLoading = false;
        }

        private void OnBidFail(ServiceException exception)
        {
            if (_onMakeBidResponse != null)
            {
                _onMakeBidResponse();
                _onMakeBidResponse = null;
            }
        }

        private void OnBidSuccess(AuctionMakeBidResponse transitionResponse)
        {
            if (_onMakeBidResponse != null)
            {
                _onMakeBidResponse();
                _onMakeBidResponse = null;
            }
            
            // Refunds the player's previous leading bid before the new bid is charged. Example:
            // leading with 100 and bidding 150 gives +100 and then -150, a net change of -50
            // credits.
            if (_userLot != null)
            {
                PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits, _userLot.lastBid.bid);
            }

            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Credits, transitionResponse.responseCommand.lotBid);
            
            // Remembers the lot so a later win notification for it grants tritium.
            this._lastPlayerBidId = this._makeBidLotId;
            this.GetAuctionData();

            if (OnMakeBid != null)
                OnMakeBid(transitionResponse);
        }

        public AuctionStatistics statistics
        {
            get { return _statistics; }
        }

        private void OnWinLot(AuctionWinNotification notification)
        {
            NotificationManager.PushNotification(new Domain.Notification(notification.Data));
            // Tritium is credited only for the lot last bid on. The user lot and the id are then
            // cleared, so one win credits tritium once.
            if (!string.IsNullOrEmpty(this._lastPlayerBidId) && this._lastPlayerBidId.Equals(notification.lotId))
            {
				PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Tritium, notification.tritiy);
            }

            this._userLot = null;
            this._lastPlayerBidId = string.Empty;

            this.GetAuctionData();
            this._statistics.outBid = false;
            this._statistics.win = true;
        }

        private void onGetAuctionResponse(AuctionGetCommandResponse response)
        {
            _lots = response.lots;
            _lotsMap = response.lotsMap;
            // The next generation is timed from the server's lastUpdateTime, not from the local
            // tick. The failure path uses the local tick instead.
            _nextGeneration = ConfigController.Instance.auctionConfigByKey("Auction config info").lotGenerationTimeInterval + response.lastUpdateTime;
            this.CalculateNearestLot();

            if (OnAuctionUpdate != null)
                OnAuctionUpdate(_lots);

            if (OnAuctionChange != null)
                OnAuctionChange();

            this._isLoading = false;
        }

        private void CalculateNearestLot()
        {
            this._userLot = null;
            this._shorterLot = null;
			// With an empty list both fields stay null and the loop does nothing, so Update has no
			// expiry to watch.
			if(_lots.Count > 0)
				this._shorterLot = this._lots[0];
            for (int i = 0; i < _lots.Count; i++)
            {
                // Strict comparison, so on equal expiry times the earlier lot in the list is kept.
                if (this._lots[i].expireAt < this._shorterLot.expireAt)
                    this._shorterLot = this._lots[i];

                // If several lots carry the player's bid, the last one in list order wins.
                if (this._lots[i].lastBid != null && this._lots[i].lastBid.isMyOne)
                {
                    this._userLot = this._lots[i];
                    this._lastPlayerBidId = this._userLot.lotId;
                }
            }
        }
        private void OnOutBidLot(Domain.Notification notification)
        {
            if (!notification.IsAuction)
                return;

            AuctionNotification outbidNotification = (notification as AuctionNotification);
            // Auction notifications for lots not in the cached map are ignored, with no refund and
            // no refresh.
            if (!_lotsMap.ContainsKey(outbidNotification.LotId))
                return;

            // The refund amount comes from the cached map, which is read before the refresh
            // replaces it.
            PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits, _lotsMap[outbidNotification.LotId].lastBid.bid);

            this.GetAuctionData();
            this._statistics.outBid = true;
            this._statistics.win = false;
        }
    }
}
