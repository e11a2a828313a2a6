/*
 * Keeps the player's total play time across sessions and fires one-off actions at 15, 30 and 60
 * minutes. The static constructor loads the total and three fired flags from PlayerPrefs. Every
 * write to SecondsInGameCumulative may save the total and then checks the thresholds. A fired flag
 * is saved the moment it is set, so each action fires at most once across all sessions.
 */
using UnityEngine;
using System;

public static class StatsModel
{
	private const string SecondsInGameCumulativeKey = "SecondsInGameCumulative";
	/// <summary>
	/// The total is written to PlayerPrefs only once it has grown more than this many seconds past
	/// the last save, so the saved value can trail the in-memory one by up to 60 seconds.
	/// </summary>
	private const float SavingSecondsInterval = 60;
	
	// time in-game cumulative events
	private const string InGameFor15MinutesCumulativeEventFiredKey = "InGameFor15MinutesCumulativeEventFired";
	private const string InGameFor30MinutesCumulativeEventFiredKey = "InGameFor30MinutesCumulativeEventFired";
	private const string InGameFor60MinutesCumulativeEventFiredKey = "InGameFor60MinutesCumulativeEventFired";
	public static Action inGameFor15MinutesCumulativeEvent;
	public static Action inGameFor30MinutesCumulativeEvent;
	public static Action inGameFor60MinutesCumulativeEvent;

	private static float _secondsInGameCumulative;
	/// <summary>
	/// Starts at 0 on every launch, so the first write after loading a total above 60 saves at
	/// once; for example, a loaded 500 is saved on the first frame.
	/// </summary>
	private static float _savedSecondsInGame;
	private static bool _inGameFor15MinutesCumulativeEventFired;
	private static bool _inGameFor30MinutesCumulativeEventFired;
	private static bool _inGameFor60MinutesCumulativeEventFired;

	static StatsModel()
	{
		_secondsInGameCumulative = PlayerPrefs.GetFloat(SecondsInGameCumulativeKey);
		// A missing key reads as 0, which converts to false, meaning not yet fired.
		_inGameFor15MinutesCumulativeEventFired = Convert.ToBoolean(PlayerPrefs.GetInt(InGameFor15MinutesCumulativeEventFiredKey));
		_inGameFor30MinutesCumulativeEventFired = Convert.ToBoolean(PlayerPrefs.GetInt(InGameFor30MinutesCumulativeEventFiredKey));
		_inGameFor60MinutesCumulativeEventFired = Convert.ToBoolean(PlayerPrefs.GetInt(InGameFor60MinutesCumulativeEventFiredKey));
	}

	public static float SecondsInGameCumulative
	{
		get
		{
			return _secondsInGameCumulative;
		}

		set
		{
			_secondsInGameCumulative = value;
			if(_secondsInGameCumulative > _savedSecondsInGame + SavingSecondsInterval)
			{
				PlayerPrefs.SetFloat (SecondsInGameCumulativeKey, _secondsInGameCumulative);
				_savedSecondsInGame = _secondsInGameCumulative;
			}
			CheckFireTimeInGameCumulativeEvents();
		}
	}
	
	public static bool InGameFor15MinutesCumulativeEventFired 
	{
		get
		{
			return _inGameFor15MinutesCumulativeEventFired;
		}
		
		private set
		{
			_inGameFor15MinutesCumulativeEventFired = value;
			PlayerPrefs.SetInt (InGameFor15MinutesCumulativeEventFiredKey, Convert.ToInt32(_inGameFor15MinutesCumulativeEventFired));
		}
	}
	
	public static bool InGameFor30MinutesCumulativeEventFired 
	{
		get
		{
			return _inGameFor30MinutesCumulativeEventFired;
		}
		
		private set
		{
			_inGameFor30MinutesCumulativeEventFired = value;
			PlayerPrefs.SetInt (InGameFor30MinutesCumulativeEventFiredKey, Convert.ToInt32(_inGameFor30MinutesCumulativeEventFired));
		}
	}
	
	public static bool InGameFor60MinutesCumulativeEventFired
	{
		get
		{
			return _inGameFor60MinutesCumulativeEventFired;
		}
		
		private set
		{
			_inGameFor60MinutesCumulativeEventFired = value;
			PlayerPrefs.SetInt (InGameFor60MinutesCumulativeEventFiredKey, Convert.ToInt32(_inGameFor60MinutesCumulativeEventFired));
		}
	}

	private static void CheckFireTimeInGameCumulativeEvents()
	{
		// Each action fires only if a handler is subscribed. With none, its flag stays false, and
		// the action fires on a later write once a handler is attached.
		if(SecondsInGameCumulative >= 900 && !InGameFor15MinutesCumulativeEventFired && inGameFor15MinutesCumulativeEvent != null)
		{
			inGameFor15MinutesCumulativeEvent();
			InGameFor15MinutesCumulativeEventFired = true;
		}
		
		if(SecondsInGameCumulative >= 1800 && !InGameFor30MinutesCumulativeEventFired && inGameFor30MinutesCumulativeEvent != null)
		{
			inGameFor30MinutesCumulativeEvent();
			InGameFor30MinutesCumulativeEventFired = true;
		}
		
		if(SecondsInGameCumulative >= 3600 && !InGameFor60MinutesCumulativeEventFired && inGameFor60MinutesCumulativeEvent != null)
		{
			inGameFor60MinutesCumulativeEvent();
			InGameFor60MinutesCumulativeEventFired = true;
		}
	}
}
