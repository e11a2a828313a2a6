/*
 * Account-clearing command with no request fields; both overrides only defer to the base
 * behaviour.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands {
	public sealed class ClearAccountDataCommand : TimeoutCommand {
		public ClearAccountDataCommand() : base((int)ServerCommand.EraseUserdata) {
		}

		protected override void DoPrepareRequest(CommandData data) {
			base.DoPrepareRequest(data);
		}

		protected override AstroLords.Services.Response DoProcessResponse(CommandData data) {
			return base.DoProcessResponse(data);
		}
	}
}
