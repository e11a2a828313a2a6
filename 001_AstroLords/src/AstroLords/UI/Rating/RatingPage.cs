/*
 * Holds one page of the rating as the server sent it. The parsing constructor reads the answer's
 * rows into RatingRecords and works out where the page starts and how many records there are. It
 * updates each listed player's short info and finally writes the start position into the
 * RatingPageState it was asked with, so that same object then holds the offset the server chose. A
 * page is outdated 30 seconds after it was built, and RatingPageState.Equals tells whether a page
 * answers a given request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;


namespace AstroLords.UI.Rating
{
public class RatingPage
	{
	private const float _cachedPageLifeDuration = 30;

	public readonly RatingPageState PageState;
	public readonly List<RatingRecord> PlayerRecords;
	public readonly int TotalRecordsInRequest;
	public readonly int HighlightedPlayerIndex;

	//для определения устаревания страницы
	private float _receivingTime;
			
	/// <summary>
	/// Wraps rows already at hand; the total count and the highlighted index stay 0.
	/// </summary>
	public RatingPage(List<RatingRecord> playerRecords, RatingPageState pageState)
		{
		this.PlayerRecords = playerRecords;
		this.PageState = pageState;
		_receivingTime = Time.realtimeSinceStartup;
		}

	public RatingPage(CommandData data, RatingPageState requestedState, RatingPage prevPage, int pageSize)
		{
		this.PlayerRecords = new List<RatingRecord>();
		this.PageState = requestedState;
		_receivingTime = Time.realtimeSinceStartup;
		
		bool isSuccess = data.GetBool("success");
		// A failed answer leaves a page with no rows and a total of 0, and the state's offset is
		// not touched.
		if (!isSuccess) 
			{
			TotalRecordsInRequest = 0;
			return;
			}

		int highlightedPlayerIndex = data.GetInt("index");
		HighlightedPlayerIndex = highlightedPlayerIndex;
				
		int startPosition = 0;
		if (data.ContainsKey("startPosition"))
			{
			startPosition = data.GetInt("startPosition");
			}
		else if (data.ContainsKey("index"))
			{
			// Without startPosition, the page holding the highlighted player is taken: index 57
			// with pageSize 20 gives page 2, so start 40.
			int startPage = highlightedPlayerIndex/pageSize;
			startPosition = startPage * pageSize;
			}
		else if (requestedState.SearchedUsername == String.Empty)
			{
			Debug.LogWarning("Server should put StartPosition into its response about rating");
			}

		if (data.ContainsKey("count"))
			{
			TotalRecordsInRequest = data.GetInt("count");
			}
		else if (prevPage != null)
			{
			// The previous page's total is rounded up to whole pages: 45 records at page size 20
			// make 3 pages, so 60.
			TotalRecordsInRequest = prevPage.TotalPagesCount * pageSize;
			}
		else
			{
			// With neither source, the total stays 0.
			Debug.Log("Rating hand't received total pages count");
			}

		ArrayList array = data.GetArray("ratingRows");
		foreach (var el in array)
			{
			CommandData row = el as CommandData;
			
			// Optional text fields fall back to empty strings; the numeric fields are read with no
			// fallback value.
			string name = row.GetString("name");
			string clanName = row.GetString("clanName", String.Empty);
			string fraction = row.GetString("fraction", String.Empty);
			string avatarURL;
			if (row.ContainsKey("avatar"))
				{
				avatarURL = row.GetString("avatar");
				}
			else
				{
				avatarURL = String.Empty;
				}
		
			int enemyBaseSuccessfulAttacks = row.GetInt("enemyBaseSuccessfulAttacks");
			int capturedAsteroids = row.GetInt("capturedAsteroids");
			int lords = row.GetInt("lords");
			int destroyedAlienBases = row.GetInt("destroyedAlienBases");
			int arenaWins = row.GetInt("arenaWins");
			float ratingOverall = row.GetFloat("overall");
			
			// The name as the server sent it is compared here, before RatingRecord upper-cases it.
			if (name == PlayerModel.CurrPlayerName)
				{
				SteamController.UpdateLeaderboard(ratingOverall);
				}
			
			float lat = row.GetFloat("lat");
			float lng = row.GetFloat("lng");
			
			RatingRecord rec = new RatingRecord(arenaWins, ratingOverall, enemyBaseSuccessfulAttacks, destroyedAlienBases, capturedAsteroids, 
				lords, avatarURL, name, clanName, fraction, lat, lng);

			// обновляем ShortPlayerTooltipView
			PlayerShortInfoManager.UpdatePlayer(name, clanName, fraction, avatarURL);

			PlayerRecords.Add(rec);
			}

		// ставим начальный отступ
		PageState.SetOffsetWhenAcknowlaged(startPosition);
		}

	public int TotalPagesCount 
		{
		get
			{
			if (RatingView.Instance == null)
				{
				return 0;
				}

			// Rounds up so that a partial last page counts: 45 records at page size 20 give 3;
			// without a RatingView it is 0.
			return Mathf.CeilToInt((float)TotalRecordsInRequest/RatingView.Instance.PageSize);
			}
		}

	public bool IsOutdated
		{
		get
			{
			// Uses real time since startup, which the game's time scale does not change: a page
			// received at 100 s is outdated after 130 s.
			return _receivingTime + _cachedPageLifeDuration < Time.realtimeSinceStartup; 
			}
		}
	}

public class RatingRecord
	{
	public readonly int ArenaWinsNum;
	public readonly float RatingOverall;
	public readonly int EnemyBaseSuccessfulAttacksNum;
	public readonly int DestroyedAlienBasesNum;
	public readonly int CapturedAsteroidsNum;
	public readonly int SummLordsLevels;
	public readonly string AvatarURL;
	public readonly string PlayerName;
	public readonly string ClanName;
	public readonly string FractionName;
	public readonly float Lattitude;
	public readonly float Longitude;

	public RatingRecord(int arenaWinsNum, float ratingOverall, int enemyBaseSuccessfulAttacksNum, 
	                    int destroyedAlienBasesNum, int capturedAsteroidsNum, int summLordsLevels, 
	                    string avatarURL, string playerName, string clanName, string fractionName, float lattitude, float longitude)
		{
		this.ArenaWinsNum = arenaWinsNum;
		this.RatingOverall = ratingOverall;
		this.EnemyBaseSuccessfulAttacksNum = enemyBaseSuccessfulAttacksNum;
		this.DestroyedAlienBasesNum = destroyedAlienBasesNum;
		this.CapturedAsteroidsNum = capturedAsteroidsNum;
		this.SummLordsLevels = summLordsLevels;
		this.AvatarURL = avatarURL;
		// Kept upper-case, unlike the name passed to PlayerShortInfoManager.
		this.PlayerName = playerName.ToUpper();
		this.ClanName = clanName;
		this.FractionName = fractionName;
		this.Lattitude = lattitude;
		this.Longitude = longitude;
		}
	}

/// <summary>
/// The request that a page answers: filter, column and direction are fixed, while the searched name
/// and the offset can change after creation.
/// </summary>
public class RatingPageState
	{
	public readonly RatingFilter Filter;
	public readonly RatingField SortedColumn;
	public string SearchedUsername{get;private set;}
	public readonly bool SortAscending;
	public int Offset{get;private set;}

	public RatingPageState(RatingFilter filter, RatingField sortedColumn, string searchedUsername, bool sortAscending, int offset)
		{
		this.Filter = filter;
		this.SortedColumn = sortedColumn;
		this.SearchedUsername = searchedUsername;
		this.SortAscending = sortAscending;
		this.Offset = offset;
		}

	//заполняется из ответа
	public void SetOffsetWhenAcknowlaged(int offset)
		{
		// Set from the answer's start position, so the offset shows where the page really begins
		// rather than what was asked.
		this.Offset = offset;
		}

	public void ChangePlayerName(string newName)
		{
		this.SearchedUsername = newName;
		}

	public override bool Equals(object obj)
		{
		RatingPageState otherState = obj as RatingPageState;
		if (otherState == null)
			{
			return false;
			}


		// While this state searches a name, offsets are not compared, so a name search matches a
		// page at any offset.
		return 
			(otherState.Filter == Filter)
			&& (otherState.SortedColumn == SortedColumn)
			&& (otherState.SearchedUsername == SearchedUsername)
			&& (otherState.SortAscending == SortAscending)
			&& ((otherState.Offset == Offset) || (SearchedUsername != string.Empty));
		}
	}
}
