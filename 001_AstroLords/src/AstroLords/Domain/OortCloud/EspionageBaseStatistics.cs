namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// The spies of the base selected on the Oort screen; the figures are filled only for an own
	/// base (isAccess).
	/// </summary>
	public class EspionageBaseStatistics
	{
		public bool isAccess;
		public int spiesOnBase;
		public int spiesSendingInMission;
		public int spiesOnEnemyBases;
		public int spyLots;
	}
}
