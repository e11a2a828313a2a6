/*
 * Sends gameplay analytics to Flurry on Android from one persistent object that replaces any
 * earlier instance. Start opens the session with the Android key. Each Log method puts its one
 * value into a one-entry string dictionary and logs it under a fixed event name.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryController : MonoBehaviour
{
	private const string NormalApiKey = "YOUR_FLURRY_API_KEY";
	private const string AndroidApiKey = "YOUR_FLURRY_ANDROID_API_KEY";
	private const string JailbrokenApiKey = "YOUR_FLURRY_JAILBROKEN_API_KEY";
	private const bool IsDebug = false;
	public static FlurryController Instance {get; private set;}
	
	void Awake()
	{
		if(Instance !=null)
		{
			Destroy (Instance.gameObject);
			Instance = null;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}
	// Use this for initialization
	void Start ()
	{
		FlurryAndroid.onStartSession(AndroidApiKey, false, false);
	}
	
	public void LogTutorialCycle(string cycleName)
	{
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("cycle", cycleName);
		FlurryAndroid.logEvent("tutorial", eventParams, false);
	}
	
	public void LogGeneralLevelUp(int level)
	{
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		// The level is sent as its decimal text, so 7 becomes "7", because the parameters are
		// strings.
		eventParams.Add("level", level.ToString());
		FlurryAndroid.logEvent("general_level_up", eventParams, false);
	}
	
	public void LogAsteroidCapture(int numOfAsteroids)
	{
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("num_of_asteroids", numOfAsteroids.ToString());
		FlurryAndroid.logEvent("asteroid_capture", eventParams, false);
	}
}
