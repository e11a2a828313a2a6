/*
 * Persistent singleton that wraps VK login and logout and passes the access token to a callback
 * when the VK API reports a login.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using com.playGenesis.VkUnityPlugin;


public class VKController : MonoBehaviour
{
    #region Singleton
    public static VKController Instance { get; private set; }
    private void Awake()
    {
        // A newer instance replaces an older one and destroys the older one's GameObject.
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    void Start()
    {
        VkApi.VkApiInstance.LoggedIn += () => { startWorkingWithVk(); };
    }

    VkApi vkapi;
    public List<VKUser> friends = new List<VKUser>();
    public Downloader d;
    public VkSettings sets;

    Action<string> OnLoginSuccessful;

    #region Sync
    public void Loggin(Action<string> onLoginSuccessful)
    {
        // Only the latest callback is kept, and it runs again on every later LoggedIn event.
        OnLoginSuccessful = onLoginSuccessful;
        VkApi.VkApiInstance.Login();
    }
    #endregion

    public void LogOut()
    {
        VkApi.VkApiInstance.Logout();
        // do not remove this settings
        sets.forceOAtuh = true;
        sets.revoke = true;
    }

    public void startWorkingWithVk()
    {
        if (OnLoginSuccessful != null)
            OnLoginSuccessful(VkApi.currentToken.access_token);
    }
}
