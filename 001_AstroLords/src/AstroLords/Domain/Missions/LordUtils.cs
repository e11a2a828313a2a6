using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
	public static class LordUtils
	{
		/// <summary>
		/// Names the owner of a lord in its server data, where the mission data leaves it out.
		/// </summary>
		public static void HackAddLordOwnerName (CommandData lordData, string ownerName)
		{
			if (!string.IsNullOrEmpty (ownerName)) {
				lordData.SetString ("playerName", ownerName);
			}
		}

		/// <summary>
		/// Makes the mission's user the owner of the lord; an empty name leaves the lord as it is.
		/// </summary>
		public static ExtendedLordInfo applyLordUserName (ExtendedLordInfo lord, string userName)
		{
			if (lord != null && !string.IsNullOrEmpty (userName)) {
				lord.playerName = userName;
			}
			return lord;
		}
	}
}
