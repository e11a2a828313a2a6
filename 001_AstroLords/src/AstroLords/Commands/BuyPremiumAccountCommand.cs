/*
 * Requests a premium account purchase for a named interval and wraps the server reply in a typed
 * response. The command keeps the popup data it was built with. The response hands the command
 * back through getCommand, so a result handler can read that popup data alongside the reply.
 */
using Astrolords.Datatypes;
using AstroLords.Services;
using AstroLords.UI.Premium;

namespace AstroLords.Commands
{
	public sealed class BuyPremiumAccountCommandResponse : Response
	{

		public BuyPremiumAccountCommandResponse(Command command, CommandData data) : base(command, data)
		{

		}

		/// <summary>
		/// Casts the stored command back to its concrete type. The cast succeeds when
		/// DoProcessResponse below builds the response, because it passes itself.
		/// </summary>
		public BuyPremiumAccountCommand getCommand
		{
			get
			{
				return (BuyPremiumAccountCommand)command;
			}
		}

	}

	public class BuyPremiumAccountCommand : TimeoutCommand {
		public readonly PremiumPopUpData premiumData;

		private string _intervalName;

		/// <summary>
		/// The protected overload lets a subclass send the same interval and popup payload under
		/// another server command id. The public constructor passes BuyPremiumAccount.
		/// </summary>
		protected BuyPremiumAccountCommand(string intervalName, PremiumPopUpData premiumData, Astrolords.Datatypes.ServerCommand commandId) : base((int)commandId) {
			this.premiumData = premiumData;
			_intervalName = intervalName;
		}

		public BuyPremiumAccountCommand(string intervalName, PremiumPopUpData premiumData = null) : this(intervalName, premiumData, Astrolords.Datatypes.ServerCommand.BuyPremiumAccount) {}

		protected override void DoPrepareRequest(CommandData data) {
			data.SetString("intervalName", _intervalName);
		}

		protected override Response DoProcessResponse(CommandData data) {
			return new BuyPremiumAccountCommandResponse(this, data);
		}
	}
}
