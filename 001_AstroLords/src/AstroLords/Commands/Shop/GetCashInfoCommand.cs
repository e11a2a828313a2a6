/*
 * Fetches a base's currency amounts and discounts. The request goes under the GetAccountData
 * command id with the base id added. The response reads six top-level ints: deuterium, tritium and
 * credits, plus a discount for each.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.Shop
{
	public class GetCashInfoCommandResponse : Response {

		public int deuterium;
		public int tritium;
		public int credits;
		public int deuteriumDiscount;
		public int tritiumDiscount;
		public int creditsDiscount;

		public GetCashInfoCommandResponse(Command command, CommandData data) : base( command, data )
		{
			// Read from the top level of the reply, not from a nested data object like several
			// other responses here.
			deuterium = data.GetInt("deuterium");
			tritium = data.GetInt("tritium");
			credits = data.GetInt("credits");
			deuteriumDiscount = data.GetInt("deuteriumDiscount");
			tritiumDiscount = data.GetInt("tritiumDiscount");
			creditsDiscount = data.GetInt("creditsDiscount");
		}
	}
	
	public class GetCashInfoCommand : TimeoutCommand
	{

		private readonly int _baseId;

		public GetCashInfoCommand(int baseId) : base( (int) ServerCommand.GetAccountData )
		{
			_baseId = baseId;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			base.DoPrepareRequest(data);

			// Added after the base preparation has run.
			data.SetInt("baseId", _baseId);
		}

		protected override Response DoProcessResponse(CommandData data)
		{
			return new GetCashInfoCommandResponse(this, data);
		}
	}
}
