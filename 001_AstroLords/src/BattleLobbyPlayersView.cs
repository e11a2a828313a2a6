/*
 * Builds the battle lobby player list. It observes ArenaModel.PlayersListObservable while enabled
 * and rebuilds on each notification and on enable. UpdateView orders the players, sizes the pooled
 * rows to ArenaModel.PlayersCount and fills them. It then adds placeholder rows, "invite" slots
 * outside opponent search and "searching" slots during it, growing those pools on demand and
 * hiding surplus items instead of destroying them. A separate row for the current player is
 * created once under its own parent, and at the end the UITable is told to lay its children out
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Domain;

using Arena;


public class BattleLobbyPlayersView : MonoBehaviour, IObserver 
{
	[SerializeField] BattleLobbyPlayerView _playerItemPrefab;
	[SerializeField] GameObject _inviteItemPrefab;
	[SerializeField] GameObject _searchingItemPrefab;
	/// <summary>
	/// Upper limit on the lobby size used when counting invite slots.
	/// </summary>
	[SerializeField] int _invitesCap;
	/// <summary>
	/// Invite slots shown even when the computed number is lower.
	/// </summary>
	[SerializeField] int _minInvitesCount;
	/// <summary>
	/// Total of player rows plus searching rows during opponent search.
	/// </summary>
	[SerializeField] int _searchingCap;

	[SerializeField] UITable _table;
	[SerializeField] Transform _currPlayerViewParent;
	[SerializeField] BattleLobbyPlayerView _currPlayerViewPrefab;
	private BattleLobbyPlayerView _currPlayerView;

	[SerializeField] List<BattleLobbyPlayerView> _playerItems;
	[SerializeField] List<GameObject> _inviteItems;
	[SerializeField] List<GameObject> _searchingItems;

	[SerializeField] bool _reversePlayersList;
	[SerializeField] bool _nguiHackFix;

	/// <summary>
	/// Reused across calls and cleared at the start of each sort.
	/// </summary>
	List<BattleLobbyPlayerModel> sortedPlayers = new List<BattleLobbyPlayerModel>();

	void IObserver.UpdateData(IObservable data)
	{
		UpdateView();
	}

	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable means only an enabled list receives
		// notifications.
		ArenaModel.PlayersListObservable.AddObserver(this);
		// The templates are hidden so they do not show up as rows themselves.
		if (_playerItemPrefab != null)
		{
			_playerItemPrefab.gameObject.SetActive(false);
		}
		if (_inviteItemPrefab != null)
		{
			_inviteItemPrefab.SetActive(false);
		}
		if (_searchingItemPrefab != null)
		{
			_searchingItemPrefab.SetActive(false);
		}
		UpdateView();
	}

	void OnDisable()
	{
		ArenaModel.PlayersListObservable.RemoveObserver(this);
	}

	public void UpdateView()
	{
		// Returns early while rejoining or with no joined battle, leaving the rows as they were.
		if (ArenaController.RejoiningBattle)
		{
			return;
		}
		if (ArenaModel.JoinedBattle == null)
		{
			return;
		}

		// Until the player list arrives, all pooled rows are hidden, but the rebuild continues.
		if (!ArenaModel.JoinedBattlePlayersReceived)
		{
			foreach (var pItem in _playerItems)
			{
				pItem.gameObject.SetActive(false);
			}
			foreach (GameObject iItem in _inviteItems)
			{
				iItem.SetActive(false);
			}
			foreach (GameObject sItem in _searchingItems)
			{
				sItem.SetActive(false);
			}
		}

		if (_currPlayerViewParent != null)
		{
			if (_currPlayerView == null)
			{
				// Created on the first call only, then reset to the parent's local origin, unit
				// scale and no rotation.
				_currPlayerView = (Instantiate(_currPlayerViewPrefab.gameObject) as GameObject).GetComponent<BattleLobbyPlayerView>();
				_currPlayerView.transform.parent = _currPlayerViewParent;
				_currPlayerView.transform.localScale = Vector3.one;
				_currPlayerView.transform.localPosition = Vector3.zero;
				_currPlayerView.transform.localRotation = Quaternion.identity;
				_currPlayerView.gameObject.SetActive(true);
			}
			_currPlayerView.UpdateView(ArenaModel.GetCurrPlayerInLobby());
		}

		// sort player list

		sortedPlayers.Clear();
		// In a duel the model order is kept, but when there are exactly two players and the first
		// is the owner they are swapped, so the owner comes second.
		if (ArenaModel.JoinedBattle == null || ArenaModel.JoinedBattle.Type == Assets.Scripts.Common.BattleType.Duel)
		{
			if (ArenaModel.Players != null)
			{
				foreach (var p in ArenaModel.Players)
				{
					sortedPlayers.Add(p);
				}
				if (sortedPlayers.Count == 2 && sortedPlayers[0].IsOwner)
				{
					// revert owner and enemy order in duel
					var t = sortedPlayers[0];
					sortedPlayers[0] = sortedPlayers[1];
					sortedPlayers[1] = t;
				}
			}
		}
		else if (ArenaModel.Players != null)
		{
			// battle started: players in battle
			foreach (var p in ArenaModel.Players)
			{
				// Four passes group the players: in battle and not destroyed, ready but not in
				// battle, not ready, and destroyed. Every player falls into exactly one group, and
				// the Contains checks keep each player from being added twice.
				if (sortedPlayers.Contains(p))
				{
					continue;
				}
				
				if (p.InBattle && !p.Destroyed)
				{
					sortedPlayers.Add(p);
				}
			}
			// battle started: ready but not in battle (because of error during start)
			foreach (var p in ArenaModel.Players)
			{
				if (sortedPlayers.Contains(p))
				{
					continue;
				}
				
				if (p.IsReady && !p.InBattle && !p.Destroyed)
				{
					sortedPlayers.Add(p);
				}
			}
			// battle started: not ready (conquerors)
			foreach (var p in ArenaModel.Players)
			{
				if (sortedPlayers.Contains(p))
				{
					continue;
				}
				
				if (!p.IsReady && !p.Destroyed)
				{
					sortedPlayers.Add(p);
				}
			}
			// battle started: destroyed (pirates)
			foreach (var p in ArenaModel.Players)
			{
				if (sortedPlayers.Contains(p))
				{
					continue;
				}
				
				if (p.Destroyed)
				{
					sortedPlayers.Add(p);
				}
			}
		}

		// player items

		AppUtils.AdjustViewsCount<BattleLobbyPlayerView>(_playerItems, _table.gameObject, _playerItemPrefab, ArenaModel.PlayersCount, true, 0);
		// When reversed, row i takes the player from the end. For example, with 3 players row 0
		// shows sortedPlayers[2].
		for (int i = 0; i < ArenaModel.PlayersCount; ++i)
		{
			int sortedI = _reversePlayersList ? ArenaModel.PlayersCount - i - 1 : i;
			_playerItems[i].gameObject.SetActive(true);
			_playerItems[i].UpdateView(sortedPlayers[sortedI]);
		}

		// invite and searching items

		int invitesItemsCount;
		int searchingItemsCount;
		if (ArenaController.State != ArenaController.JoinedBattleState.SearchingOpponents)
		{
			// show "invite someone"
			int placesLeft;
			// Free places are the sum of the preset's team sizes, or unlimited when there is no
			// preset or no team forming.
			if (string.IsNullOrEmpty(ArenaModel.JoinedBattle.BattlePresetType))
			{
				placesLeft = int.MaxValue;
			}
			else
			{
				var presetConfig = BattlePresetsConfig.BattlePresetConfigsDictionary[ArenaModel.JoinedBattle.BattlePresetType];
				if (presetConfig == null || presetConfig.TeamForming == null)
				{
					placesLeft = int.MaxValue;
				}
				else
				{
					placesLeft = 0;
					foreach (int teamP in presetConfig.TeamForming.TeamCoundDictionary.Values)
					{
						placesLeft += teamP;
					}
				}
			}
			int teamCount = Mathf.Min(_invitesCap, placesLeft);
			// Example: cap 6, teams 2 + 2 = 4, and 3 players give min(6, 4) - 3 = 1, which is
			// raised to _minInvitesCount if that is larger.
			invitesItemsCount = Mathf.Max(_minInvitesCount, teamCount - ArenaModel.PlayersCount);
			searchingItemsCount = 0;
		}
		else
		{
			// show "SEARCHINGOPPPONENT"
			invitesItemsCount = 0;
			// A cap at or below the player count gives zero or fewer, so every searching item is
			// hidden.
			searchingItemsCount = _searchingCap - ArenaModel.PlayersCount;
		}
		// The loop runs to whichever is larger, the needed count or the pool size. Items past the
		// needed count are hidden, and missing ones are created with a two-digit index suffix, for
		// example "03".
		for (int i = 0; i < Mathf.Max(invitesItemsCount, _inviteItems.Count); ++i)
		{
			if (i >= invitesItemsCount)
			{
				_inviteItems[i].SetActive(false);
			}
			else
			{
				// New invite items are created only when _table is set; the check below then skips
				// indexes that were never created.
				if (i >= _inviteItems.Count && _table != null)
				{
					GameObject item = NGUITools.AddChild(_table.gameObject, _inviteItemPrefab, true);
					item.name += string.Format("{0:00}", i);
					_inviteItems.Add(item);
				}
				if (i < _inviteItems.Count)
				{
					_inviteItems[i].SetActive(true);
				}
			}
		}
		for (int i = 0; i < Mathf.Max(searchingItemsCount, _searchingItems.Count); ++i)
		{
			if (i >= searchingItemsCount)
			{
				_searchingItems[i].SetActive(false);
			}
			else
			{
				if (i >= _searchingItems.Count)
				{
					GameObject item = NGUITools.AddChild(_table.gameObject, _searchingItemPrefab, true);
					_searchingItems.Add(item);
				}
				_searchingItems[i].SetActive(true);
			}
		}

		if (_table != null)
		{
			// Tells UITable to re-lay out its active children.
			_table.repositionNow = true;
		}

		if (_nguiHackFix)
		{
			// Runs the anchor fix on this transform only when the option is enabled.
			AppUtils.StartFixingNGUIAnchors(transform);
		}
	}
}
