/*
 * Fetches a player's battle repeats, split into saved ones and recently finished ones. The request
 * names the player only when it is not the current player. The response builds two RepeatInfo
 * lists from the saved and recentlyFinished arrays inside the reply's data object.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class ProfileGetBattleRepeatsCommandResponse : Response
	{
		public List<RepeatInfo> savedRepeats;
		public List<RepeatInfo> recentlyFinishedRepeats;
		
		/// <summary>
		/// Both lists are created before filling, so each is empty rather than null when its array
		/// is empty.
		/// </summary>
		public ProfileGetBattleRepeatsCommandResponse(Command command, CommandData data) : base(command, data)
		{
			savedRepeats = new List<RepeatInfo>();
			recentlyFinishedRepeats = new List<RepeatInfo>();
			FillSavedRepeats(data);
			FillFinishedRepeats(data);
		}
		
		private void FillSavedRepeats(CommandData data)
		{
			savedRepeats.Clear();
			
			CommandData commandData = data.GetCommandData("data");
			var arr = commandData.GetArray("saved");
			foreach (CommandData bData in arr )
			{
				savedRepeats.Add( new RepeatInfo(bData) );
			}
		}
		
		private void FillFinishedRepeats(CommandData data)
		{
			// Reads the data object again rather than sharing it with FillSavedRepeats; both
			// methods expect it to be present.
			CommandData commandData = data.GetCommandData( "data" );
			var arr = commandData.GetArray( "recentlyFinished" );
			foreach ( CommandData bData in arr )
			{
				recentlyFinishedRepeats.Add( new RepeatInfo( bData ) );
			}
		}
	}
	
	public sealed class ProfileGetBattleRepeatsCommand : TimeoutCommand
	{
		private string _playerName;
		public ProfileGetBattleRepeatsCommand(string playerName) : base((int)ServerCommand.ProfileGetBattleRepeats)
		{
			_playerName = playerName;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			// For the current player no name key is sent; for anyone else the name is sent as
			// given. The check is exact, case-sensitive string equality against
			// PlayerModel.CurrPlayer.Name.
			if (_playerName != PlayerModel.CurrPlayer.Name)
				data.SetString("name", _playerName);
			
			base.DoPrepareRequest(data);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			return new ProfileGetBattleRepeatsCommandResponse(this, data);
		}
	}
}
