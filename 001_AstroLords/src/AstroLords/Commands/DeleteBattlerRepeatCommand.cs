/*
 * Asks the server to delete a saved battle repeat by its id. On reply it hands the same RepeatInfo
 * back in the response, so handlers know which repeat went without reading the reply data.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
	
	public class DeleteBattlerRepeatResponse : Response
	{
		public readonly RepeatInfo deletedRepeat;
		
		public DeleteBattlerRepeatResponse(Command command, CommandData data) : base(command, data)
		{
			// Takes the repeat from the command, not from the reply. The cast relies on
			// DeleteBattlerRepeatCommand.DoProcessResponse having built this response.
			deletedRepeat = ((DeleteBattlerRepeatCommand)command).battleRepeat;
		
		}
		
	}
	
    public class DeleteBattlerRepeatCommand : TimeoutCommand
    {
		
		public readonly RepeatInfo battleRepeat;
		
		public DeleteBattlerRepeatCommand(RepeatInfo battleRepeat) : base((int)ServerCommand.ProfileDeleteBattleRepeat)
		{
			this.battleRepeat = battleRepeat;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			
			data.SetString("battleId", battleRepeat.id);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			return new DeleteBattlerRepeatResponse(this, data);
		}
    }
}
