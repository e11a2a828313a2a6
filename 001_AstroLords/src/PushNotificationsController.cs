/*
 * Bridges the game to the Pushwoosh Android plugin and reports the resulting push token to the
 * game server. One instance persists across scene loads. After login, OnLoginComplete fetches the
 * Java proxy once, gives it this GameObject's name as the callback target, and asks it to
 * register. The plugin then calls onRegisteredForPushNotifications, or the failure and receive
 * handlers, by method name on this object. The token is sent to the server with the device
 * platform and an ALL notification filter, and the server's reply comes back through the
 * OnPushSubscription event. Every wrapper method forwards to the shared static proxy, so
 * InitPushwoosh must have run before any of them is called.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

public class PushNotificationsController : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives any one controller instance; set once by InitPushwoosh, and every
    /// wrapper below requires it to be non-null.
    /// </summary>
    private static AndroidJavaObject pushwoosh = null;
    public static PushNotificationsController Instance { get; private set; }

    void Awake()
    {
        // The newest instance wins: the previous singleton's whole GameObject is destroyed and
        // this one takes its place.
        if (Instance != null) {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // Attaching here and detaching in OnDisable keeps the handler bound only while this object
        // is enabled; NetworkCommandsProcessor.Instance must already exist when that happens.
        NetworkCommandsProcessor.Instance.OnPushSubscription += OnPushSubscription;
    }

    void OnDisable()
    {
        NetworkCommandsProcessor.Instance.OnPushSubscription -= OnPushSubscription;
    }

    public void OnLoginComplete()
    {
        // Order matters, because registerForPushNotifications dereferences the proxy that
        // InitPushwoosh creates. A later login skips re-creating the proxy and only registers
        // again.
        InitPushwoosh();
        registerForPushNotifications();
        Debug.Log("ON LOGIN COMPLETE !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! ");
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    //Android
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    
    void InitPushwoosh()
    {
        // After the first call this returns early, so the listener name set by whichever instance
        // created the proxy stays in place.
        if (pushwoosh != null) {
            return;
        }
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.arellomobile.android.push.PushwooshProxy")) {
            pushwoosh = cls_UnityPlayer.CallStatic<AndroidJavaObject>("instance");
        }
        // The plugin sends its callbacks to the object with this name, reaching the on... handlers
        // at the end of this class.
        pushwoosh.Call("setListenerName", gameObject.name);
    }
    
    public void setIntTag(string tagName, int tagValue)
    {
        pushwoosh.Call("setIntTag", tagName, tagValue);
    }
    
    public void registerForPushNotifications()
    {
        pushwoosh.Call("registerForPushNotifications");
    }

    public void unregisterForPushNotifications() {
        pushwoosh.Call("unregisterFromPushNotifications");
    }

    public void setStringTag(string tagName, string tagValue)
    {
        pushwoosh.Call("setStringTag", tagName, tagValue);
    }

    public void setListTag(string tagName, List<object> tagValues)
    {
        // Values are appended one at a time to a Java TagValues object, and the whole collection
        // is then sent under the single tag name.
        AndroidJavaObject tagValuesJava = new AndroidJavaObject("com.arellomobile.android.push.TagValues");
        foreach (object tagValue in tagValues)
        {
            tagValuesJava.Call("addValue", tagValue);
        }

        pushwoosh.Call("setListTag", tagName, tagValuesJava);
        tagValuesJava.Dispose();
    }

    public string[] getPushHistory() {
        AndroidJavaObject jArray = pushwoosh.Call<AndroidJavaObject>("getPushHistory");
        //convert AndroidJavaObject into System.String[]
        if (jArray.GetRawObject() == IntPtr.Zero)
            return new string[0];

        String[] jStrArr = AndroidJNIHelper.ConvertFromJNIArray<string[]>(jArray.GetRawObject());
        jArray.Dispose();
        return jStrArr;
    }

    public void clearPushHistory()
    {
        pushwoosh.Call("clearPushHistory");
    }

    public void sendLocation(double lat, double lon)
    {
        pushwoosh.Call("sendLocation", lat, lon);
    }

    public void startTrackingGeoPushes()
    {
        pushwoosh.Call("startTrackingGeoPushes");
    }

    public void stopTrackingGeoPushes()
    {
        pushwoosh.Call("stopTrackingGeoPushes");
    }

    public void startTrackingBeaconPushes()
    {
        pushwoosh.Call("startTrackingBeaconPushes");
    }

    public void stopTrackingBeaconPushes()
    {
        pushwoosh.Call("stopTrackingBeaconPushes");
    }

    public void setBeaconBackgroundMode(bool backgroundMode)
    {
        pushwoosh.Call("setBeaconBackgroundMode", backgroundMode);
    }

    public void clearLocalNotifications()
    {
        pushwoosh.Call("clearLocalNotifications");
    }

    public void clearNotificationCenter()
    {
        pushwoosh.Call("clearNotificationCenter");
    }

    public void scheduleLocalNotification(string message, int seconds)
    {
        pushwoosh.Call("scheduleLocalNotification", message, seconds);
    }

    public void scheduleLocalNotification(string message, int seconds, string userdata)
    {
        pushwoosh.Call("scheduleLocalNotification", message, seconds, userdata);
    }

    public void setMultiNotificationMode()
    {
        pushwoosh.Call("setMultiNotificationMode");
    }

    public void setSimpleNotificationMode()
    {
        pushwoosh.Call("setSimpleNotificationMode");
    }

    public void setSoundNotificationType(int soundNotificationType)
    {
        pushwoosh.Call("setSoundNotificationType", soundNotificationType);
    }

    public void setVibrateNotificationType(int vibrateNotificationType)
    {
        pushwoosh.Call("setVibrateNotificationType", vibrateNotificationType);
    }

    public void setLightScreenOnNotification(bool lightsOn)
    {
        pushwoosh.Call("setLightScreenOnNotification", lightsOn);
    }

    public void setEnableLED(bool ledOn)
    {
        pushwoosh.Call("setEnableLED", ledOn);
    }

    public string getPushToken() {
        return pushwoosh.Call<string>("getPushToken");
    }

    public string getPushwooshHWID() {
        return pushwoosh.Call<string>("getPushwooshHWID");
    }

    void OnApplicationPause(bool paused) {
        // Makes pause and resume a no-op until InitPushwoosh has run after login.
        if (pushwoosh == null)
            return;

        if (paused)
            pushwoosh.Call("onPause");
        else
            pushwoosh.Call("onResume");
    }

    // iOS / Android
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    private void OnPushSubscription(CommandData data)
    {
        // Server reply to SendPushSubscription; it is only logged.
        Debug.Log("OnPushSubscription " + data);
    }
    /// <summary>
    /// Called by the plugin by name once registration succeeds. The platform is chosen at runtime:
    /// an iPhone player reports IOS, and every other platform reports ANDROID. The token is
    /// subscribed to all notification types.
    /// </summary>
    void onRegisteredForPushNotifications(string token) {
        Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!OnRemoteRegistrationSucceeded: " + token);

        NetworkCommandsProcessor.Instance.SendPushSubscription(token,
            Application.platform == RuntimePlatform.IPhonePlayer ? DeviceType.IOS : DeviceType.ANDROID,
            new List<NotificationType>() { NotificationType.ALL });
    }
    
    /// <summary>
    /// Called by the plugin by name when registration fails; the error is only logged and no retry
    /// is made.
    /// </summary>
    void onFailedToRegisteredForPushNotifications(string error) {
        Debug.Log(error);
    }
    
    void onPushNotificationsReceived(string payload) {
        Debug.Log(payload);
    }
}
