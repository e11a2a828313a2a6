/*
 * Watches network lag during a battle and records each stretch where lag exceeds the configured
 * threshold as one freeze entry. ProblemLoggerController drives it: it starts when
 * BattleClient.Awaken turns true, Update samples lag on every call, and OnFinish turns the list
 * into a text report when the battle ends. When a freeze begins, a background delegate runs
 * tracert and ping against the resolved server IP and writes their output into that freeze's
 * entry. OnGUI offers the same two commands on demand and logs their output.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class BattleFreezeLogger : ProblemLogger
{
	bool _freezedNow;
	FreezeDesc _currFreeze;
	List<FreezeDesc> _freezes;

	/// <summary>
	/// Held in a static field so that EndTracing calls EndInvoke on the same delegate that
	/// BeginInvoke ran.
	/// </summary>
	static Func<string> _freezeAsync = Trace;




	public override string Name
	{
		get
		{
			return "Battle freeze log";
		}
	}

    public override bool ShouldBeStarted
    {
        get
        {
            return BattleClient.Awaken;
        }
    }

    public override bool ShouldBeFinished
    {
        get
        {
            return !BattleClient.Awaken;
        }
    }

	public static void OnGUI()
	{
		GUILayout.BeginHorizontal();

		string ip;
		if(GUILayout.Button("tracert") && TryGetSafeIp(out ip))
		{
			LogCommand("tracert -d "+ip);
		}
		if(GUILayout.Button("ping") && TryGetSafeIp(out ip))
		{
			LogCommand("ping "+ip);
		}

		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Parsing and re-printing through IPAddress means only a string that parses as an address, in
	/// its normalized form, reaches the command line; an empty or unparsable value returns false
	/// and no command runs.
	/// </summary>
	static bool TryGetSafeIp(out string ip)
	{
		ip = Convert.ToString(AppGlobalVariables.ResolvedIp);
		IPAddress parsed;
		if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip, out parsed)) return false;
		ip = parsed.ToString();
		return true;
	}

	static void LogCommand(string command)
	{
		Debug.Log(CommandPromptInteraction.RunCmd(command));
	}
	
	public override void OnStart()
	{
		base.OnStart();
		Assets.Scripts.Client.NetworkClient.Instance.ClearWaitingTimes();
		_freezedNow = false;
		_currFreeze = new FreezeDesc();
		_freezes = new List<FreezeDesc>();

	}

	public override void Update()
	{
		base.Update();
		
		int lag = Assets.Scripts.Client.NetworkClient.Instance.CalcLag();
		if (ConfigGeneralVisualization.Instance.FreezeTreshold < lag)
		{
			if (!_freezedNow)
			{
				_freezedNow = true;
				_currFreeze = new FreezeDesc();
				_currFreeze.CommandId = Assets.Scripts.Client.NetworkClient.Instance.OldestCommandId;
				BeginTracing(_currFreeze);
				_freezes.Add(_currFreeze);
				
			}
			// Duration keeps the peak lag of the freeze: with threshold 200 and lags 250, 400,
			// 180, one entry is made at 250, raised to 400, and closed at 180.
			_currFreeze.Duration = Mathf.Max(lag, _currFreeze.Duration);
		}
		else if (_freezedNow)
		{
			_freezedNow = false;
			_currFreeze = new FreezeDesc();
		}
	}

	

	public override string OnFinish()
	{
		base.OnFinish();
		if (_freezes.Count == 0) return string.Empty;
		string retVal = string.Format("Battle freeze report ({0} freezes)\n", _freezes.Count);
		foreach (FreezeDesc freeze in _freezes)
		{
			retVal += string.Format("{0} ms, IP={1}, command = {2}\nnetwork report = {3}\n", freeze.Duration, AppGlobalVariables.ResolvedIp,
			                        freeze.CommandId, freeze.NetworkReport);
		}
		return retVal;

	}

	class FreezeDesc
	{
		public int Duration;
		public string CommandId;
		public string NetworkReport;
	}

	static void BeginTracing(FreezeDesc freeze)
	{
		_freezeAsync.BeginInvoke(EndTracing, freeze);
	}
	static void EndTracing(IAsyncResult result)
	{
		((FreezeDesc)result.AsyncState).NetworkReport = _freezeAsync.EndInvoke(result);
	}

	static string Trace()
	{
		string ip;
		if (!TryGetSafeIp(out ip)) return string.Empty;
		return CommandPromptInteraction.RunCmd(string.Format("tracert -d {0}\nping {0}", ip));
	}
}
