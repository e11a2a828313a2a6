using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// One player's part in a mission battle: {"username", "playerType", "isWin", "lords": [lord
	/// results]}. A lord without its own "playerName" belongs to this player.
	/// </summary>
	public class RobberyMissionAttackerInfo
	{
		public readonly string username;
		public readonly PlayerType playerType;
		public readonly bool isWin;
		public readonly List<MissionResutLordInfo> lords = new List<MissionResutLordInfo> ();

		public RobberyMissionAttackerInfo (CommandData data)
		{
			username = data.GetString ("username", string.Empty);
			playerType = data.ContainsKey ("playerType") ? EnumUtils.parse<PlayerType> (data.GetInt ("playerType")) : DiplomacyService.GetPlayerTypeFromName (username);
			isWin = data.GetBool ("isWin", false);
			foreach (CommandData lordData in data.GetArray ("lords", new ArrayList ())) {
				string owner = lordData.GetString ("playerName", username);
				long playerId = string.IsNullOrEmpty (owner) ? PlayerModel.CurrPlayer.Id : PlayerModel.GetPlayerAddIfNotExists (owner).Id;
				lords.Add (new MissionResutLordInfo (lordData, playerId));
			}
		}
	}
}
