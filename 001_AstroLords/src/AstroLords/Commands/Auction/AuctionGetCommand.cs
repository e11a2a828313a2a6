/*
 * Requests the auction lot list and parses the reply. The response reads the nested "data" object
 * for the server's last update time and the lots. Each lot is kept in server order in a list and
 * also in a map keyed by lot id, for lookups.
 */
using AstroLords.Domain.Auction;
using AstroLords.Services;
using Astrolords.Datatypes;
using System.Collections.Generic;

namespace AstroLords.Commands.Auction {
	public sealed class AuctionGetCommandResponse : Response {

		public AuctionGetCommandResponse(Command command, CommandData data) : base(command, data) {
			CommandData d = data.GetCommandData("data");
			lots = new List<LotInfo>();
			lotsMap = new Dictionary<string, LotInfo>();
			lastUpdateTime = d.GetLong("lastUpdateTime");

			foreach (CommandData lotData in d.GetArray("lots")) {
				LotInfo info = new LotInfo(lotData);
				lots.Add(info);
				// Dictionary.Add throws on a duplicate key, so two lots with the same id make
				// parsing the response fail.
				lotsMap.Add(info.lotId, info);
			}
		}

		public readonly List<LotInfo> lots;
		public readonly Dictionary<string, LotInfo> lotsMap;
		public readonly long lastUpdateTime;
	}

	/// <summary>
	/// Adds no request fields; it only selects its command code and builds the typed response.
	/// </summary>
	public class AuctionGetCommand : TimeoutCommand {
		public AuctionGetCommand() : base((int)ServerCommand.AuctionGet) {
		}

		protected override Response DoProcessResponse(CommandData data) {
			return new AuctionGetCommandResponse(this, data);
		}
	}
}
