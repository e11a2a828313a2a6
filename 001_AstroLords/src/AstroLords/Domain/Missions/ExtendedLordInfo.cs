using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// A lord together with the name and type of the player who owns it, as missions show lords
	/// of several players. From server data the owner is read from "playerName" and
	/// "playerType", or taken from the player with the given id.
	/// </summary>
	public class ExtendedLordInfo : LordInfo
	{
		public string playerName;
		public PlayerType playerType;

		public ExtendedLordInfo (LordInfo lord, string playerName, long playerId, PlayerType playerType) : base(playerId)
		{
			UpdateFrom (lord);
			this.playerName = playerName;
			this.playerType = playerType;
		}

		public ExtendedLordInfo (CommandData data, long playerId) : base(data, playerId)
		{
			PlayerModel owner = PlayerModel.GetPlayer (playerId);
			playerName = data.GetString ("playerName", owner == null ? string.Empty : owner.Name);
			if (data.ContainsKey ("playerType")) {
				playerType = EnumUtils.parse<PlayerType> (data.GetInt ("playerType"));
			} else {
				playerType = owner == null ? PlayerType.USER : owner.PlayerType;
			}
		}
	}
}
