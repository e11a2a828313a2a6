/*
 * Signs in by building a new command from the supplied builder and sending it to the server;
 * SignOut does nothing.
 */
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using Astrolords.Datatypes;

namespace Assets.Scripts.Authentication
{
    public class AuthenticationManager : IAuthenticationManager
    {
        public void SignIn(IAuthenticationRequestBuilder authRequestBuilder)
        {
			NetworkCommandsProcessor.SendToServer(authRequestBuilder.BuildNew());
        }

        public void SignOut()
        {
        }
    }
}
