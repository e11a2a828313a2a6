/*
 * Pushes a login, and a map from AuthType to string, into a model in the account-settings
 * namespace.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.AccountSettings
{
	public interface IModelControllable
	{
		void SetLogin(string login);

		void SetAuthMethods(Dictionary<AuthType, string> presentAuthMethods);
	}
}
