/*
 * Generic singleton base for MonoBehaviour services. instance lazily takes the object AppFacade
 * holds for T and caches it in a static field. Each closed type BaseService<T> has its own static
 * field. Init runs setup only once, and only on the object AppFacade accepts as the singleton.
 * Dealloc unregisters notifications and clears the cache only if it points at this object.
 */
using System;
using UnityEngine;
using AstroLords.Player;

namespace AstroLords.Services
{
    public class BaseService<T> : BaseBehaviour where T : BaseBehaviour
    {
        private static T _instance;

        private bool _isAlreadyRegister;
        protected bool _isLoginAccept;

        public static T instance
        {
            get
            {
                if (null == _instance)
                {
                    // Until a lookup returns non-null, each access of the property asks AppFacade
                    // again.
                    _instance = AppFacade.getMonoSingleton<T>();
                }

                return _instance;
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////
        /// \brief - helper methods
        /// 
        public override void Init()
        {
            base.Init();

            if (!AppFacade.checkOnMonoSingleton(this) ||
                _isAlreadyRegister)
            {
                return;
            }

            _isAlreadyRegister = true;
            // Counts as logged in only if a player exists whose name is non-empty and is not a
            // single space. OnLogin can set this later.
            _isLoginAccept = PlayerModel.CurrPlayer != null && 
                             !string.IsNullOrEmpty(PlayerModel.CurrPlayer.Name) && 
                             !PlayerModel.CurrPlayer.Name.Equals(" ");
            registerNotifications();
        }

        public override void Dealloc()
        {
            unregisterNotifications();
            // Clears the shared reference only when this object is the cached one, so deallocating
            // a duplicate leaves the live singleton reachable.
            _instance = (_instance == (this as T)) ? null : _instance;

            base.Dealloc();
        }

        protected virtual void registerNotifications()
        {
        }

        protected virtual void unregisterNotifications()
        {
        }

        public virtual void OnLogin()
        {
            this._isLoginAccept = true;
        }
    }
}
