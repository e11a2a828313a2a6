/*
 * Sends a bid of a given amount on one auction lot. The response keeps a link back to the command,
 * so handlers can read which lot and amount the reply is about.
 */
using AstroLords.Commands;
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Auction {
	public class AuctionMakeBidResponse : Response {
		public AuctionMakeBidCommand responseCommand;
		public AuctionMakeBidResponse(Command command, CommandData data) : base(command, data) {
			// The "as" cast leaves the field null if the response belongs to some other command
			// type.
			responseCommand = command as AuctionMakeBidCommand;
		}
	}

	public class AuctionMakeBidCommand : TimeoutCommand {

		public readonly string lotId;
		public readonly int lotBid;

		public AuctionMakeBidCommand(string lotId, int lotBid) : base((int)ServerCommand.AuctionBid) {
			this.lotId = lotId;
			this.lotBid = lotBid;
		}

		/// <summary>
		/// The amount is sent under the key "bid", while the field is named lotBid.
		/// </summary>
		protected override void DoPrepareRequest(CommandData data) {
			data.SetString("lotId", lotId);
			data.SetInt("bid", lotBid);
		}
		
		protected override Response DoProcessResponse(CommandData data) {
			return new AuctionMakeBidResponse(this, data);
		}
	}
}
