/*
 * Signs in through a request builder that the caller supplies, and signs out.
 */
namespace Assets.Scripts.Authentication
{
	public interface IAuthenticationManager
	{
		void SignIn(IAuthenticationRequestBuilder authRequestBuilder);

		void SignOut();
	}
}
