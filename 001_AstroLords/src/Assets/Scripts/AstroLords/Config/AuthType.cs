/*
 * Two enums of portals and sign-in methods, each using -1 for an unknown value.
 */
namespace Assets.Scripts.AstroLords.Config
{
	public enum GamePortal
	{
		UNKNOWN = -1,
		/// <summary>
		/// Takes 0 implicitly, as the member after UNKNOWN = -1.
		/// </summary>
		ASTROLORDSRU,
		GAMEXP = 9,
		PLAYVISION = 11,
		BISBOG = 7,
		STEAM = 10,
		TURKISH = 1,
		MOBILE = 2,
		TEST = 3,
		OVERGAMES = 12,
		CREATIVEMOBILEANDROID = 13,
		XYRALITY = 14
	}

	public enum AuthType
	{
		UNKNOWN = -1,
		LOGIN,
		FACEBOOK,
		GOOGLE,
		APPLE_GAMECENTER,
		VK,
		TWITTER,
		DEVICE,
		LAUNCHER,
		IPLAYER,
		GAMEXP,
		STEAM,
		PLAYVISION,
		NORVIVEL
	}
}
