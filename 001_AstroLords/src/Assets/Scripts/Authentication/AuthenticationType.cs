/*
 * Sign-in methods numbered implicitly from Basic at 0 to ByTwitterAccount at 5.
 */
namespace Assets.Scripts.Authentication
{
	public enum AuthenticationType
	{
		Basic,
		ByToken,
		ByDeviceID,
		ByGameCenterAccount,
		ByFacebookAccount,
		ByTwitterAccount
	}
}
