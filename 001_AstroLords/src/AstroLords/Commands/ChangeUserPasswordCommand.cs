/*
 * Sends the current and the new password together in one request, under the password and
 * newPassword keys. The reply has no custom parsing.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public sealed class ChangeUserPasswordCommand : TimeoutCommand
	{

		public readonly string currentPassword;
		public readonly string newPassword;
		
		public ChangeUserPasswordCommand(string currentPassword, string newPassword) : base((int)ServerCommand.ChangeUserPassword)
		{
			this.currentPassword = currentPassword;
			this.newPassword = newPassword;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("password", currentPassword);
			data.SetString("newPassword", newPassword);
		}
	}
}
