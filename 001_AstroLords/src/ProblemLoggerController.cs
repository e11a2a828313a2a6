/*
 * Runs the problem loggers and mails their reports to developers through a server command. It also
 * keeps a simple list of named timestamps for performance profiling. Init must come before OnLogin
 * and Update. OnLogin adds the battle freeze logger when configuration asks for it, and Update
 * moves each logger from idle to running to finished.
 */
using System.Collections.Generic;
using System.Text;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

public class ProblemLoggerController
{
	static List<ProblemLogger> _loggers;

    public static void Init()
    {
		_loggers = new List<ProblemLogger>();
    }

	public static void OnLogin()
	{
		if (ConfigGeneralVisualization.Instance.LogFreezes)
		{
			_loggers.Add(new BattleFreezeLogger());
		}
	}

    public static void SendToDevelopers(string theme, string report, NetworkCommandsProcessor.SendToServerResponseDelegate onComplete = null)
    {
		CommandData data = new CommandData(ServerCommand.SendMailToDevelopers);
        data.SetString("theme", theme);
        data.SetString("body", report);
		
        NetworkCommandsProcessor.SendToServer(data, onComplete);
        Debug.Log("Sending message to developers\n"+theme+"\n"+report);
    }
    
    public static void Update()
    {
		if (_loggers == null) return;
		// A logger started in this call gets its first Update on the next call; a finished logger
		// goes back to idle and starts again once ShouldBeStarted holds. An empty report is not
		// sent.
		foreach (ProblemLogger logger in _loggers)
		{
			if (logger.InProgress)
			{
				logger.Update();
				if (logger.ShouldBeFinished)
				{
					string report = logger.OnFinish();
					if (!string.IsNullOrEmpty(report)) SendToDevelopers(logger.Name, report);
				}
			}
			else
			{
				if (logger.ShouldBeStarted)
				{
					logger.OnStart();
				}
			}
		}
    }

    /// <summary>
    /// Parallel lists: index k of both holds one mark's name and its time, in call order.
    /// </summary>
    static List<float> _performanceLogTimeStamps = new List<float>();
    static List<string> _performanceLogTimeStampNames = new List<string>();

    public static void PerformanceLogReset()
    {
        _performanceLogTimeStamps.Clear();
        _performanceLogTimeStampNames.Clear();
    }

    public static void PerformanceLogAddTimestamp(object mark)
    {
        _performanceLogTimeStampNames.Add(mark.ToString());
        _performanceLogTimeStamps.Add(Time.realtimeSinceStartup);
    }

    public static void PerformanceLogWrite()
    {
        StringBuilder sb = new StringBuilder();
        // Each i is the transition from mark i to mark i+1. Only the first occurrence of a name
        // pair is printed, with the summed time of all its occurrences. Marks A@0, B@1, A@3, B@6
        // print "A=>B duration = 4 in 1 entries" and "B=>A duration = 2"; the count leaves out the
        // printed occurrence itself.
        for (int i = 0; i < _performanceLogTimeStamps.Count - 1; i++)
        {
            bool repeated = false;
            float repeatedFor = 0;
            int repeatsCount = 0;
            for (int j = 0; j < _performanceLogTimeStamps.Count - 1; j++)
            {
                if (j == i) continue;
                if (_performanceLogTimeStampNames[i] == _performanceLogTimeStampNames[j] && _performanceLogTimeStampNames[i + 1] == _performanceLogTimeStampNames[j + 1])
                {
                    if (j < i)
                    {
                        repeated = true;
                        break;
                    }
                    repeatedFor += _performanceLogTimeStamps[j + 1] - _performanceLogTimeStamps[j];
                    repeatsCount++;
                }
            }

            if (!repeated)
            {
                if (repeatsCount == 0) sb.AppendLine(string.Format("{0}=>{1} duration = {2}", _performanceLogTimeStampNames[i], _performanceLogTimeStampNames[i + 1], _performanceLogTimeStamps[i + 1] - _performanceLogTimeStamps[i]));
                else
                {
                    repeatedFor += _performanceLogTimeStamps[i + 1] - _performanceLogTimeStamps[i];
                    sb.AppendLine(string.Format("{0}=>{1} duration = {2} in {3} entries", _performanceLogTimeStampNames[i], _performanceLogTimeStampNames[i + 1], repeatedFor, repeatsCount));
                }
            }
        }

        Debug.Log(sb.ToString());
    }
}
