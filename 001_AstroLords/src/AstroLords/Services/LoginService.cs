/*
 * Fires a login-complete event only after two network notifications have both arrived: a
 * successful login and server ready. Each notification is accepted once until logout clears both
 * flags. A handler added after both flags are set is called immediately and also kept for later
 * firings.
 */
namespace AstroLords.Services
{
    using Assets.Scripts.Base.Logic;
    using Assets.Scripts.AstroLords.Config;
    using Assets.Scripts.AstroLords.Net;
    using Astrolords.Datatypes;
    using System;

    public class LoginService : BaseBehaviour
    {
        private static bool _isLogin;
        private static bool _isServerReady;

        public LoginService()
        {
        }

        private static LoginService _instance = null;
        private static event Action _OnLoginComplete;
        public static event Action OnLoginComplete
        {
            // Calls a late subscriber at once when login is already complete, then stores it, so
            // it also runs on any future completion.
            add
            {
                if (_isLogin && _isServerReady)
                {
                    value();
                }
                _OnLoginComplete += value;
            }
            remove { _OnLoginComplete -= value; }
        }
        public static LoginService instance
        {
            get
            {
                if (null == _instance) { _instance = AppFacade.getMonoSingleton<LoginService>(); }
                return _instance;
            }
        }
        public override void Init()
        {
            base.Init();

            if (!AppFacade.checkOnMonoSingleton(this)) return;

            registerNotifications();
        }
        public override void Dealloc()
        {
            unregisterNotifications();
            // Clears the static instance only if it refers to this object.
            _instance = _instance == this ? null : _instance;
            base.Dealloc();
        }

        public void logout()
        {
            _isLogin = false;
            _isServerReady = false;
        }

        private void registerNotifications()
        {
            NetworkCommandsProcessor.Instance.OnLogin += OnLogin;
            NetworkCommandsProcessor.Instance.OnServerReady +=  OnServerReady;
        }

        private void unregisterNotifications()
        {
            NetworkCommandsProcessor.Instance.OnLogin -= OnLogin;
            NetworkCommandsProcessor.Instance.OnServerReady -= OnServerReady;
        }

        private void OnLogin(CommandData data)
        {
            // Later login notifications are ignored until logout; a login reply that carries an
            // error leaves the flag unset.
            if (_isLogin) return;

            if (NetworkCommandsProcessor.GetError(data) != AppGlobalConstants.ErrorCodes.None) return;
            
            BaseModel.DeserializeClientRoleAndId(data);
            _isLogin = true;
            
            checkOnLogin();
        }

        private void OnServerReady(CommandData data)
        {
            if (_isServerReady) return;

            LoginClient.ServerReadyData = data;
            _isServerReady = true;

            checkOnLogin();
        }

        private void checkOnLogin()
        {
            // Fires only when both flags are set and at least one handler is subscribed.
            if (!_isServerReady || !_isLogin || _OnLoginComplete == null) return;
            
            _OnLoginComplete();
        }
    }
}
