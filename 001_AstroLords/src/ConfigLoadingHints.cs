/*
 * Holds loading-screen hints parsed from server data and hands them out in three ways: as random
 * hint text, as a cycle of numbered localized new-content strings, and as hints taken in list
 * order. The list is static and stays empty when the hints key is missing.
 */
using System.Collections;
using Astrolords.Datatypes;
using UnityEngine;

public class ConfigLoadingHints : AstroLords.Domain.BaseDataConfigInfo
{
	public static ArrayList LoadingHintsList;
	/// <summary>
	/// _oldContentInd counts numbered localization keys from 1. _newContentInd starts at -1 so the
	/// first call returns index 0.
	/// </summary>
	static int _oldContentInd = 0;
	static int _newContentInd = -1;
	
	public ConfigLoadingHints(CommandData data) : base(data)
	{
		LoadingHintsList = new ArrayList();
		if (data.ContainsKey("hints"))
		{
			var list = data.GetArray("hints");
			foreach (CommandData iter in list)
			{
				LoadingHintsList.Add(new LoadingHint(iter));
			}
		}
	}
	
	public static string GetRandomHint()
	{
		if (LoadingHintsList == null || LoadingHintsList.Count == 0)
		{
			return string.Empty;
		}
		LoadingHint t = (LoadingHint)LoadingHintsList[Random.Range(0, LoadingHintsList.Count)];
		return t.TextHint;
	}
	
	public static string GetNewContentForOldDownloadingHint()
	{
		// Advances to the next numbered key. When that key does not exist the counter resets to 0
		// and an empty string is returned, so the next call starts over at 1.
		_oldContentInd ++;
		if (!AstroLordsLocalization.KeyExists("GAME_DOWNLOADING_NEW_CONTENT_" + _oldContentInd))
		{
			_oldContentInd = 0;
			return string.Empty;
		}
		return AstroLordsLocalization.getValue("GAME_DOWNLOADING_NEW_CONTENT_" + _oldContentInd);
	}
	
	public static string GetRandomNewContentForOldDownloadingHint()
	{
		if (LoadingHintsList == null || LoadingHintsList.Count == 0)
		{
			return string.Empty;
		}
		// The integer Random.Range excludes its upper bound, so this picks a key numbered 1 to 18.
		return AstroLordsLocalization.getValue("GAME_DOWNLOADING_NEW_CONTENT_" + Random.Range(1, 19));
	}

	public static LoadingHint GetNewContentDownloadingHint()
	{
		if (LoadingHintsList == null || LoadingHintsList.Count == 0)
		{
			return new LoadingHint();
		}
		_newContentInd ++;
		// Past the end the last hint keeps being returned, because the counter is never reset.
		if (_newContentInd > LoadingHintsList.Count - 1)
		{
			return (LoadingHint)LoadingHintsList[LoadingHintsList.Count - 1];
		}
		
		return (LoadingHint)LoadingHintsList[_newContentInd];
	}
}

public class LoadingHint
{
	public readonly float ShowingTime;
	public readonly string TextHint;
	public readonly string Address;

	public LoadingHint()
	{
		ShowingTime = 1f;
		TextHint = string.Empty;
		Address = string.Empty;
	}

	/// <summary>
	/// Without an address, Address stays null, unlike the empty string set by the default
	/// constructor.
	/// </summary>
	public LoadingHint(CommandData data)
	{
		ShowingTime = data.GetFloat("time");
		TextHint = data.GetString("text");
		if (data.ContainsKey("address"))
		{
			Address = data.GetString("address");
		}
	}
}
