/*
 * Sends caller-built CommandData as is, adding only the message id at send time.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public class SendDataCommand : Command
	{
		private CommandData _data;
		
		public SendDataCommand(int commandId, CommandData data) : base(commandId, true)
		{
			_data = data;
			// PrepareRequest writes messageId itself, so a caller-supplied one is logged as an
			// error.
			if (_data.ContainsKey("messageId")) {
				UnityEngine.Debug.LogError(string.Format("Command {0} should not contain messageId when sent with responders as parameters", commandId));
			}
		}
		
		internal override CommandData PrepareRequest()
		{
			_data.SetString("messageId", MessageId);
			return _data;
		}
	}
}
