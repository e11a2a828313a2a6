// Stands in for the VK (VKontakte) plugin for Unity: the login is cancelled, so no token is ever received.
using System;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class VKToken
    {
        public string access_token = string.Empty;
    }

    public class VKUser
    {
    }

    public class Downloader : MonoBehaviour
    {
    }

    public class VkSettings : MonoBehaviour
    {
        public bool forceOAtuh;
        public bool revoke;
    }

    public class VkApi : MonoBehaviour
    {
        private static VkApi _instance;

        public static VKToken currentToken = new VKToken();

        public event Action LoggedIn;

        // The plugin lives on its own persistent object; one is made on first use.
        public static VkApi VkApiInstance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("VkApi");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<VkApi>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        // The authorisation page is closed without granting access: LoggedIn is not raised.
        public void Login()
        {
            Debug.Log("VK login cancelled");
        }

        public void Logout()
        {
            currentToken = new VKToken();
        }
    }
}
