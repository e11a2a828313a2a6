/*
 * Holds the current player's sign-in methods, keyed by AuthType, as an observable singleton.
 * AccountSettingsController fills it through the explicit IModelControllable setters, each of
 * which notifies observers. Views read it through the public query methods once Inited is true.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.AccountSettings
{
    public class AuthMethodsModel : Observable, IModelControllable
    {
        private static AuthMethodsModel _currPlayerInstance;
        
        private Dictionary<AuthType, string> _presentAuthMethods;

        void IModelControllable.SetAuthMethods(Dictionary<AuthType, string> presentAuthMethods)
        {
            _presentAuthMethods = presentAuthMethods;
            
            Inited = true;
            
            NotifyObservers();
        }        
        
        void IModelControllable.SetLogin(string login)
        {
            // Requires SetAuthMethods to have run, and Dictionary.Add throws if a LOGIN entry is
            // already present.
            _presentAuthMethods.Add(AuthType.LOGIN, login);
            
            NotifyObservers();
        }

        public static AuthMethodsModel CurrPlayerInstance
        {
            get
            {
                if (_currPlayerInstance == null)
                {
                    // Created lazily; after ResetCurrPlayerInstance, the next access yields a
                    // fresh, uninitialized model.
                    _currPlayerInstance = new AuthMethodsModel();
                }
                return _currPlayerInstance;
            }
        }

        public static void ResetCurrPlayerInstance()
        {
            _currPlayerInstance = null;
        }

        public bool AuthorizationMethodExists(AuthType method)
        {
            // Before the first SetAuthMethods call, every method reports as absent instead of the
            // null dictionary being read.
            if (!Inited) return false;
            return _presentAuthMethods.ContainsKey(method);
        }

        public string GetAuthorizationMethodIdentifier(AuthType method)
        {
            // The error is only logged. Before initialization the dictionary is still null, and a
            // missing method throws KeyNotFoundException.
            if (!Inited)
            {
                Debug.LogError("AccountSettingsModel not inited");
            }
            return _presentAuthMethods[method];
        }

        public IEnumerable<AuthType> GetAllPresentAuthorizationMethods()
        {
            if (!Inited)
            {
                Debug.LogError("AccountSettingsModel not inited");
            }
            return _presentAuthMethods.Keys;
        }

        public bool Inited { get; private set; }
    }
}
