using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// A lord as it came out of a mission battle: the lord's data plus {"frags", "state",
	/// "spent" (entity container), "earnedExp", "shipMinibotCurrent", "shipMinibotLimit"}.
	/// </summary>
	public class MissionResutLordInfo : ExtendedLordInfo
	{
		public int frags;
		public MissionLordState state;
		public MissionSpentInfo spent;
		public int ernedExp;
		public int shipMinibotCurrent;
		public int shipMinibotLinit;

		public MissionResutLordInfo (CommandData data, long playerId) : base(data, playerId)
		{
			frags = data.GetInt ("frags", 0);
			state = EnumUtils.parse<MissionLordState> (data.GetInt ("state", 0));
			spent = new MissionSpentInfo (data.GetCommandDataOrNull ("spent"));
			ernedExp = data.GetInt ("earnedExp", 0);
			bool hasShip = !IsUnknown && ship != null;
			shipMinibotCurrent = data.GetInt ("shipMinibotCurrent", hasShip ? ship.getMinibotCurrent : 0);
			shipMinibotLinit = data.GetInt ("shipMinibotLimit", hasShip ? ship.minibotLimit : 0);
		}
	}
}
