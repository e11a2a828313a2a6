/*
 * Supplies CommandData through BuildNew; IAuthenticationManager.SignIn takes this builder as its
 * argument.
 */
using Astrolords.Datatypes;

namespace Assets.Scripts.Authentication
{
	public interface IAuthenticationRequestBuilder
	{
		CommandData BuildNew();
	}
}
