/*
 * Holds the target base of a mission together with the owning player's name and type, and can
 * serialise itself back into command data. It is built either from a server payload through
 * ApplyCommandData or directly from a username with a base id or a BaseInfo.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.Missions
{
	public class MissionDestinationBaseInfo : MissionDestinationInfo
	{
		public string username;
		public string originalUserName;
		public BaseInfo destinationBase;
		public PlayerType playerType;
		
		public MissionDestinationBaseInfo(string username) {
			this.username = username;
			// Kept separately from username; MissionWithDestination reports originalUserName as
			// the flight destination name.
			originalUserName = username;
		}

		public MissionDestinationBaseInfo (string username, long baseId, PlayerType playerType = PlayerType.USER) : this(username) {
			// The BaseInfo built here carries only the id and an empty name.
			destinationBase = new BaseInfo (string.Empty, baseId);
			this.playerType = playerType;
		}
		
		public MissionDestinationBaseInfo (string username, BaseInfo destinationBase) : this(username) {
			this.destinationBase = destinationBase;
		}
		
		public MissionDestinationBaseInfo (CommandData data) : base(data)
		{
		}
		
		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			// Names are upper-cased on parse, and originalUserName takes that same upper-cased
			// value.
			username = data.GetString ("username").ToUpper ();
			originalUserName = username;
			destinationBase = CommandDataUtils.getTypeOrNull<BaseInfo> (data, "base");
			// playerType keeps its previous value unless the payload has the key.
			if (data.ContainsKey ("playerType")) {
				playerType = EnumUtils.parse<PlayerType> (data.GetInt ("playerType"));
				username = username;
			}
		}
		
		public CommandData commandData {
			get {
				var commandData = new CommandData ();
				commandData.SetString ("username", username);
				// destinationBase must be set before this property is read, since both its
				// commandData and its id are dereferenced.
				commandData.SetCommandData ("base", destinationBase.commandData);
				commandData.SetLong("baseId", destinationBase.id);
				commandData.SetInt ("playerType", (int)playerType);
				return commandData;
			}
		}
		
	}
}
