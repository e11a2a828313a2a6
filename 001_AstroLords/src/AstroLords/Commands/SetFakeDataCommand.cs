/*
 * Sends the SetFakeData command. Both overrides only call the base, so the request and the reply
 * get default handling.
 */
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class SetFakeDataCommand : TimeoutCommand
	{
		public SetFakeDataCommand() : base((int)Astrolords.Datatypes.ServerCommand.SetFakeData)
		{
			
		}
		
		protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
		{
			
			base.DoPrepareRequest(data);
		} 
		
		protected override Response DoProcessResponse(Astrolords.Datatypes.CommandData data)
		{
			return base.DoProcessResponse(data);
		}
	}
}
