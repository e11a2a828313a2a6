/*
 * Ties the game's global service context to the Unity object's lifetime. The static constructor
 * installs the Unity log manager. Awake then starts an ApplicationBase subclass whose only
 * customization is creating GameGlobalContext, and OnApplicationQuit stops it. GameGlobalContext
 * is built on a SimpleIocContainer and registers the account and authentication managers when it
 * initializes.
 */
using Aratog.GameServices.Applications;
using Aratog.GameServices.Common;
using Aratog.GameServices.Contextual;
using Assets.Scripts.Accounts;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Authentication;
using Assets.Scripts.Logging;
using JetBrains.Annotations;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace Assets.Scripts
{
    [UsedImplicitly]
    public sealed class GameApplication : MonoBehaviour
    {
        #region Fields
        private readonly GameApplicationInternal _gameApplication= new GameApplicationInternal();
        #endregion

        #region Ctors
        /// <summary>
        /// Runs once before the type is first used, so logging is configured before Awake starts
        /// the application.
        /// </summary>
        static GameApplication()
        {
            GlobalContextManager.SetLogManager<UnityLogManager>(new UnityLogManager());
        }
        #endregion

        #region Overrides

        public void Awake()
        {
            _gameApplication.Start();
        }
        public void OnApplicationQuit()
        {
            _gameApplication.Stop();
        }

        #endregion

        #region Inner classes
        private sealed class GameApplicationInternal : ApplicationBase
        {
            #region Overrides

            protected override IGlobalContext CreateContext()
            {
                return new GameGlobalContext();
            }

            protected override void InternalStart(params object[] args)
            {
            }

            protected override void InternalStop()
            {
            }

            #endregion
        }
        #endregion
    }

    public sealed class GameGlobalContext : GlobalContextBase
    {
        #region Ctors
        public GameGlobalContext()
            : base(new SimpleIocContainer())
        {
        }
        #endregion

        #region Overrides

        protected override void InternalInit()
        {
            // Each manager is registered under its interface type through the base class's Set.
            Set<IAccountManager>(new AccountManager());
            Set<IAuthenticationManager>(new AuthenticationManager());
        }

        protected override void InternalUnload()
        {
        } 
        #endregion
    }
}
