/*
 * Requests the market with no parameters. It keeps the raw reply in the public data field for the
 * caller to parse after the response arrives.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeGetMarketCommand : TimeoutCommand
	{

		public CommandData data;
		public TradeGetMarketCommand() : base((int)ServerCommand.TradeGetMarket)
		{
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			this.data = data;
			return new Response(this, data);
		}
	}
}
