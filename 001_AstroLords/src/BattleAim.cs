/*
 * Turns server command data into battle objectives: ParseAim picks a class from the "type" string,
 * and the constructor stores that string and the owning team.
 */
using System.Text;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;

public class BattleAim {

	public readonly string AimName;
	public readonly AppGlobalConstants.UserTeam Team;

	/// <summary>
	/// As the only constructor, every subclass must chain to it, so team parsing runs for each
	/// objective; without a "team" key the objective gets NoTeam.
	/// </summary>
	public BattleAim (string name, CommandData data) {
		AimName = name;
		if (data.ContainsKey("team")) {
			Team = AppGlobalConstants.ParseUserTeam(data.GetString("team"));
		} else {
			Team = AppGlobalConstants.UserTeam.NoTeam;
		}
		
	}

	public static BattleAim ParseAim(CommandData data) {
		string aimName = data.GetString("type");
		switch(aimName) {
		case "ARRIVE_TO_DESTINATION":
			return new BattleAimGoToDestination(aimName, data);
		case "TIMEOUT":
			return new BattleAimTimeout(aimName, data);
		default: 
			return new BattleAim(aimName, data);

		}
	}
}
