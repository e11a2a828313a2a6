/*
 * Runs the client side of arena lobbies. It builds server commands to create, join, leave, ready,
 * unready, invite and kick. The command and the battle-id field are picked from the joined
 * battle's lobby type (Single, Team or Battle), and each response is applied to ArenaModel.
 * OnLogin subscribes to invitation pushes, and having a joined battle subscribes to user-list
 * pushes until that battle is cleared. Update, when called, expires battles, re-sends timed-out
 * kicks, recomputes State and may fire an automatic immediate start. A backtracking search decides
 * whether lobby players, grouped by shared LobbyId, can fill the required teams.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Arena;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Cards;
using AstroLords.Base;
using LitJson;
using Assets.Scripts.Common;
using AstroLords.Quests;
using AstroLords.Player;


// This class manages joining/leaving battles/teams,
// invitations.
public static class ArenaController
{
	/// <summary>
	/// Same units as AppGlobalVariables.ServerTick and a player's KickedAt. UpdateKicking adds a
	/// further 800 to it before re-sending a kick.
	/// </summary>
	public const long KickingTimeout = 15000;
	/// <summary>
	/// Set while an immediate-start request is awaiting its response, so
	/// UpdateStartImmediatelyOnClient cannot send a second one in the meantime.
	/// </summary>
	private static bool _startImmediatelySent = false;
	/// <summary>
	/// Set when KickPrivate sends and cleared at the start of OnKickResponse. While it is set,
	/// UpdateKicking sends no further automatic kicks.
	/// </summary>
	private static bool IsKicking = false;

	/// <summary>
	/// Must be paired with OnLogout, because each call adds the invite handlers once more to the
	/// events and a received invite would then be added once per subscription.
	/// </summary>
	public static void OnLogin()
	{
		ArenaModel.Reset ();
		NetworkCommandsProcessor.Instance.OnInviteToBattleResponse += OnInviteReceived;
		NetworkCommandsProcessor.Instance.OnInviteToTeamResponse += OnInviteReceived;
	}
	
	public static void OnLogout()
	{
		NetworkCommandsProcessor.Instance.OnInviteToBattleResponse -= OnInviteReceived;
		NetworkCommandsProcessor.Instance.OnInviteToTeamResponse -= OnInviteReceived;

		// We must not send return bet to server at logout or when opponent disconnects,
		// because it will lead to an error on the server. Therefore we call RemoveJoinedBattle()
		// with false parameter which does not send the return bet to the server.
		RemoveJoinedBattle(false);
	}

	/// <summary>
	/// createTeam picks CreateTeam or CreateBattleSingle. The respawn mode is read from config for
	/// (vsAliens, type), sent to the server and also kept for the local model. Only bet.Credits
	/// goes on the wire. The first callback applies the response to the model, and the second
	/// reports only the success flag to the caller.
	/// </summary>
	public static void CreateBattle(BattleType type, EntityContainer bet, bool vsAliens, bool createTeam, Action<bool> OnResponse = null)
	{
		ServerCommand serverCommand = createTeam? ServerCommand.CreateTeam: ServerCommand.CreateBattleSingle;
		CommandData data = new CommandData (serverCommand);

		RespawnableMode respawn = ConfigAutoJoinBattle.GetBattleCreationConfig(vsAliens, type).RespMode;
		data.SetInt("respawnable", (int)respawn);
		data.SetInt ("bet", bet.Credits);
		data.SetInt("type", (int)type);
		data.SetBool("alien", vsAliens);
		NetworkCommandsProcessor.SendToServer (data, (CommandData responseData, CommandData requestData) => {
			OnCreateBattleResponse(type, bet, null, vsAliens, createTeam, respawn, responseData);
		}, (responseData, requestData) => {
			if(OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}

	/// <summary>
	/// Only reports success. No joined battle is set here.
	/// </summary>
	public static void CreateTutorialTraining(long captainId, Action<bool> OnResponse = null)
	{
		CommandData data = new CommandData (ServerCommand.BattleStartTutorialTraining);
		data.SetLong("lordId", captainId);
		NetworkCommandsProcessor.SendToServer (data, (responseData, requestData) => {
			if(OnResponse != null)
				OnResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}

	/// <summary>
	/// Builds the joined battle locally from the request parameters, reading just the id from the
	/// response under the field name for the deserialized lobby type. EndTime is long.MaxValue, so
	/// the EndTime &lt; ServerTick test in UpdateBattleExpiration can never expire this battle. The
	/// reward is null.
	/// </summary>
	static void OnCreateBattleResponse(BattleType type, EntityContainer bet, EntityContainer reward, bool vsAliens, bool createTeam, RespawnableMode resp, CommandData responseData)
	{
		if(ShowErrorIfExistsArenaSpecific(responseData))
			return;

		string id = responseData.GetString(PresetBattleModel.GetBattleIdMessageField(PresetBattleModel.DeserializeLobbyType(responseData)));
		OnBattleCreatedOrJoined(new PresetBattleModel(id, PresetBattleModel.DeserializeLobbyType(responseData), type, reward, bet, long.MaxValue, false, -1, vsAliens, string.Empty, resp));
	}

	/// <summary>
	/// Used by the boss-card and quest creation paths, where the response carries the whole battle.
	/// Errors go through the generic ShowErrorIfExists, not the arena-specific filter.
	/// </summary>
	static void OnCreateBattleResponseIfBattleSerialized (CommandData responseData, CommandData requestData)
	{
		if(NetworkCommandsProcessor.ShowErrorIfExists(responseData))
			return;

		OnBattleCreatedOrJoined(new PresetBattleModel(responseData));
	}

	/// <summary>
	/// Shared end of every create and join path. When a battle was set, it immediately asks for the
	/// lobby's player list, because SendUpdatePlayersList asserts that a joined battle exists.
	/// </summary>
	private static void OnBattleCreatedOrJoined(PresetBattleModel battle)
	{
		SetJoinedBattle(battle);

		if(battle != null)
			SendUpdatePlayersList();
	}

	// Manages the subscription to joined battle updates.
	// Let's consider that SendUpdateBattleLobby response is a joined battle update.
	// We subscribe to joined battle updates when set joined battle. We unsubscribe when remove joined battle
	private static void SetJoinedBattle(PresetBattleModel battle)
	{
		// The previous value is kept so the user-list handler is added only on a null-to-battle
		// change and removed only on a battle-to-null change. Example: joining A and then B
		// without leaving runs neither branch, so the handler stays subscribed once.
		var prev = ArenaModel.JoinedBattle;
		ArenaModel.SetJoinedBattle(battle);
		if(prev == null && ArenaModel.JoinedBattle != null)
			NetworkCommandsProcessor.Instance.OnGetDataWithUserList += OnUpdatePlayersResponse;
		if(prev != null && ArenaModel.JoinedBattle == null)
			NetworkCommandsProcessor.Instance.OnGetDataWithUserList -= OnUpdatePlayersResponse;
	}
	
	/// <summary>
	/// The bet is returned before the battle is cleared, because ReturnBetIfNeeded reads the
	/// current player's lobby status and the bet of the still-joined battle.
	/// </summary>
	private static void RemoveJoinedBattle(bool returnBet)
	{
		if (returnBet)
		{
			ReturnBetIfNeeded();
		}

		SetJoinedBattle(null);
	}

	/// <summary>
	/// The boss card is removed from the player locally only when the server reports success.
	/// </summary>
	public static void CreateBattle(AstroLords.Cards.BossCardModel bossCard, Action<bool> onResponse = null)
	{
		CommandData data = new CommandData (ServerCommand.BattleCreateFromCard);
		data.SetLong ("cardId", bossCard.id);
		NetworkCommandsProcessor.SendToServer (data, OnCreateBattleResponseIfBattleSerialized, (responseData, requestData) => {
			if(NetworkCommandsProcessor.GetSuccess(responseData))
				PlayerModel.CurrPlayer.RemoveCard(bossCard.id);
			NetworkCommandsProcessor.ShowErrorIfExists(responseData);
			if(onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}
	
	/// <summary>
	/// Creates from a quest by id. The full battle in the response is applied by
	/// OnCreateBattleResponseIfBattleSerialized.
	/// </summary>
	public static void CreateBattle(long questId, Action<bool> onResponse = null)
	{
		CommandData data = new CommandData (ServerCommand.BattleCreateFromQuest);
		data.SetLong ("id", questId);
		NetworkCommandsProcessor.SendToServer (data, OnCreateBattleResponseIfBattleSerialized, (responseData, requestData) => {
			if(onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}
	
	/// <summary>
	/// Looks the id up in invitations, then arena battles, then quest battles, and the first match
	/// decides the lobby type. A Battle lobby sends JoinBattle with battleId. Anything else, which
	/// the assert limits to Team, sends JoinTeam with battleTeamId.
	/// </summary>
	public static void JoinBattle(string id, Action<bool> onResponse = null)
	{
		PresetBattleModel battle = ArenaModel.GetInvitation (id);
		if(battle == null) battle = ArenaModel.GetArenaBattle(id);
		if(battle == null) battle = ArenaModel.GetQuestBattle(id);

		AppUtils.Assert(battle != null, "Cant join non-existant battle");
		AppUtils.Assert(battle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single, "Cant join single battle");

		CommandData data;
		if(battle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
		{
			data = new CommandData(ServerCommand.JoinBattle);
			data.SetString("battleId", id);
		}
		else
		{
			data = new CommandData (ServerCommand.JoinTeam);
			data.SetString ("battleTeamId", id);
		}
		NetworkCommandsProcessor.SendToServer (data, (responseData, requestData) => {
			OnBattleJoinResponse(id, responseData, requestData);
		}, (responseData, requestData) => {
			// The invitation is consumed whether or not the join succeeded. A quest battle is
			// dropped from the list only when joining it failed.
			if(ArenaModel.GetInvitation(id) != null)
				ArenaModel.RemoveInvitation(id);
			bool success = NetworkCommandsProcessor.GetSuccess(responseData);
			if(!success && ArenaModel.GetQuestBattle(id) != null)
				ArenaModel.RemoveQuestBattle(id);
			if(onResponse != null) onResponse(success);
		}
		);
	}


    /// <summary>
    /// Any error refreshes the battle list. The two not-found codes show an expiry alert instead of
    /// the raw error and stop there.
    /// </summary>
    private static void OnBattleJoinResponse(
        string battleId,
        CommandData responseData,
        CommandData requestData)
    {
        string error = NetworkCommandsProcessor.GetError(responseData);
        if (!string.IsNullOrEmpty(error))
        {
            UpdateBattles();
        }

        if (error == "BATTLE_TEAM_NOT_FOUND"
            || error == "BATTLE_NOT_FOUND")
        {
            PopUpController.Instance.showAlertWithMessageKey("ARENA_INVITATION_EXPIRED");
            return;
        }

        if (ShowErrorIfExistsArenaSpecific(responseData))
            return;

        var battle = new PresetBattleModel(responseData);
        // If the arena list already holds a battle with this ExistingId, that instance becomes the
        // joined battle, so the list entry and the joined battle are the same object.
        var existing = ArenaModel.GetArenaBattle(battle.ExistingId);
        if (existing != null)
        {
            battle = existing;
        }

        OnBattleCreatedOrJoined(battle);
    }

	/// <summary>
	/// Goes through SetGeneralForBattle, which leaves the chosen lord unchanged once the player is
	/// already Ready.
	/// </summary>
	public static void EnterCaptainsBattle(long capId)
	{
		SetGeneralForBattle (capId);

		CommandData data = new CommandData(ServerCommand.EnterGeneralsBattle);
		data.SetLong("lordId", capId);
		NetworkCommandsProcessor.SendToServer(data,
		                                      OnEnterGeneralsBattleResponse);
	}
	
	/// <summary>
	/// Only errors are handled. NOT_IN_BATTLE also triggers a generals resync after the alert.
	/// </summary>
	private static void OnEnterGeneralsBattleResponse(CommandData responseData, CommandData requestData)
	{
		string error = NetworkCommandsProcessor.GetError (responseData);
		if (string.IsNullOrEmpty (error) == false)
		{
			PopUpController.Instance.showAlertWithMessageKey (error);
			
			if (error == "NOT_IN_BATTLE")
			{
				SyncCommand.SendUpdateGenerals();
			}
		}
	}
	
	public static void UpdateBattles(Action OnResponse = null)
	{
		NetworkCommandsProcessor.SendToServer (new CommandData (ServerCommand.GetBattles), OnUpdateBattlesResponse, (responseData, requestData) => {
			if(OnResponse != null) OnResponse();
		});
	}
	
	/// <summary>
	/// A response without "data" leaves both the battle list and the statistics untouched. Battles
	/// whose visualization has HideOnArena are skipped. A missing "status" array passes an empty
	/// list to the statistics parser.
	/// </summary>
	private static void OnUpdateBattlesResponse(CommandData responseData, CommandData requestData)
	{
		ArrayList dataArray = responseData.GetArray ("data", null);
		if(dataArray == null)
			return;

		List<PresetBattleModel> battles = new List<PresetBattleModel>();
		for (int i = 0; i < dataArray.Count; i++) 
		{
			PresetBattleModel battle = new PresetBattleModel((CommandData)dataArray[i]);
			QuestBattleVisualization viz = BattleVisualizationConfig.Instance.GetBattleVisualization(battle.BattlePresetType);
			if(viz != null && viz.HideOnArena)
				continue;

			battles.Add(battle);
		}

		ArenaModel.UpdateBattles (battles);
		if(responseData.ContainsKey("status"))
			BattleStatisticManager.ParseStatistics(responseData.GetArray("status"));
		else
			BattleStatisticManager.ParseStatistics(new ArrayList());
	}

	/// <summary>
	/// True from sending the leave request until its second callback runs. OnUpdatePlayersResponse
	/// reads it to skip the removed-from-battle notice when the player left on purpose.
	/// </summary>
	public static bool IsLeavingBattle { get; private set; }
	/// <summary>
	/// The command follows the joined battle's lobby type, and the id sent is
	/// JoinedBattle.ExistingId. lordId is added only when the player is already Ready, using the
	/// general stored for the battle.
	/// </summary>
	public static void LeaveBattle(string id, Action<bool> OnResponse = null)
	{
		AppUtils.Assert (ArenaModel.JoinedBattle != null, 
		                 "Cant leave battle, not joined to any");

		ServerCommand cmd;
		switch (ArenaModel.JoinedBattle.LobbyType)
		{
		case PresetBattleModel.LobbyTypeEnum.Single:
			cmd = ServerCommand.LordLeaveSingle;
			break;
		case PresetBattleModel.LobbyTypeEnum.Team:
			cmd = ServerCommand.LordLeaveTeam;
			break;
		default:
			cmd = ServerCommand.LeaveBattle;
			break;
		}

		CommandData data = new CommandData (cmd);
		data.SetString (PresetBattleModel.GetBattleIdMessageField (ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);

		var currPlayerInBattle = ArenaModel.GetCurrPlayerInLobby();
		if (currPlayerInBattle != null && currPlayerInBattle.IsReady)
		{
			data.SetLong ("lordId", ArenaModel.CurrentGeneralIdForBattle);
		}

		IsLeavingBattle = true;
		NetworkCommandsProcessor.SendToServer (
			data,
			OnLeaveResponse,(responseData, requestData) => {
			IsLeavingBattle = false;
			if(OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}
	
	/// <summary>
	/// On an arena error, only the finished or not-found codes clear the joined battle; any other
	/// error keeps it. On success the battle is cleared and the bet is returned if the player was
	/// Ready.
	/// </summary>
	private static void OnLeaveResponse(CommandData responseData, CommandData requestData)
	{
		if(ShowErrorIfExistsArenaSpecific(responseData))
		{
			if(LeaveBattleIfBattleFinishedOnServer(responseData))
				return;

			return;
		}

		RemoveJoinedBattle (true);
	}

	/// <summary>
	/// Only a Ready player had the bet subtracted in OnGetReadyResponse, so only that status gets
	/// it back.
	/// </summary>
	private static void ReturnBetIfNeeded()
	{
		BattleLobbyPlayerModel currPlayer = ArenaModel.GetCurrPlayerInLobby ();
		if (currPlayer != null && currPlayer.Status == BattleLobbyPlayerModel.StatusInBattle.Ready)
		{
			ReturnBet();
		}
	}

	public static void RemoveInvite(string id)
	{
		ArenaModel.RemoveBattle(id);
	}

	/// <summary>
	/// The asserts allow this only in SearchingOpponents and never for Battle lobbies, so a Single
	/// lobby sends BattleSingleImmediateStart and a Team lobby sends
	/// BattleTeamImmediateStartAction. The in-flight flag is cleared on every response. Only a
	/// successful one marks the battle, which stops UpdateStartImmediatelyOnClient from sending
	/// again.
	/// </summary>
	public static void StartImmediately(Action<bool> OnResponse = null)
	{
		AppUtils.Assert (GetState() == JoinedBattleState.SearchingOpponents, 
		                 "Start immediately can only be called in SearchingOpponents state");
		AppUtils.Assert (ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Battle,
		                 "Start immediately is not accessible for battle lobby type");

		ServerCommand commandType = (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single) ? 
			ServerCommand.BattleSingleImmediateStart : ServerCommand.BattleTeamImmediateStartAction;
		CommandData data = new CommandData (commandType);
		data.SetString (PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
		_startImmediatelySent = true;
		NetworkCommandsProcessor.SendToServer (data, (responseData, requestData) => {
			_startImmediatelySent = false;
			bool success = true;
			if(ShowErrorIfExistsArenaSpecific(responseData))
				success = false;
			if(success)
				ArenaModel.JoinedBattle.OnStartImmediatelySent();
			if(OnResponse != null) OnResponse(success);
		});
	}

	/// <summary>
	/// Records the last battle parameters, then drops the battle from the lists by BattleId and
	/// clears the joined battle without returning the bet.
	/// </summary>
	public static void OnBattleStarts()
	{
		LastBattleParamsManager.OnStartBattle (ArenaModel.JoinedBattle);
		if (ArenaModel.JoinedBattle != null)
		{
			ArenaModel.RemoveBattle(ArenaModel.JoinedBattle.BattleId);
			RemoveJoinedBattle(false);
		}
	}

	/// <summary>
	/// Stores the captain in the model before the command is built. The command follows the lobby
	/// type, and OnGetReadyResponse applies the result.
	/// </summary>
	public static void SendGetReady(long captainId, Action OnResponse = null)
	{
		ArenaModel.SetGeneralForBattle (captainId);
		AppUtils.Assert (ArenaModel.JoinedBattle != null, "Cant get ready, no joined battle");

		ServerCommand cmd;
		switch(ArenaModel.JoinedBattle.LobbyType)
		{
		case PresetBattleModel.LobbyTypeEnum.Single:
			cmd = ServerCommand.LordBattleSingleReady;
			break;
		case PresetBattleModel.LobbyTypeEnum.Team:
			cmd = ServerCommand.LordTeamReady;
			break;
		default:
			cmd = ServerCommand.BattleGeneralReady;
			break;
		}

		CommandData data = new CommandData(cmd);
		data.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
		data.SetLong("lordId", captainId);
		NetworkCommandsProcessor.SendToServer(data,
		                                      OnGetReadyResponse, (responseData, requestData) => {
			if(OnResponse != null) OnResponse();
		});
	}


	/// <summary>
	/// Returns true, after clearing the joined battle (with a bet return for Ready players) and
	/// resyncing generals, only for the BattleFinished or BattleNotFound codes, so callers stop
	/// processing.
	/// </summary>
	private static bool LeaveBattleIfBattleFinishedOnServer(CommandData responseData)
	{
		string error = NetworkCommandsProcessor.GetError (responseData);
		if (error == AppGlobalConstants.ErrorCodes.BattleFinished || error == AppGlobalConstants.ErrorCodes.BattleNotFound)
		{
			RemoveJoinedBattle(true);
			SyncCommand.SendUpdateGenerals();
			return true;
		}
		return false;
	}

	// We are in Ready state after we receive response from server that does not contain any errors.
	// The error may be non-critital, e.g. server does not allow to connect to a battle on current streng.
	// In such cases player can be disconnected from battle(ArenaModel.JoinedBattle = null) by the time he gets the response.
	private static void OnGetReadyResponse(CommandData responseData, CommandData requestData)
	{
		// The joined battle may already be gone when this response arrives, and every later step
		// dereferences it.
		if(ArenaModel.JoinedBattle == null)
			return;

		if(ShowErrorIfExistsArenaSpecific(responseData))
		{
			if(LeaveBattleIfBattleFinishedOnServer(responseData))
				return;

			if(ArenaModel.JoinedBattle != null)
			{
				if(ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single)
				{
					// A failed ready in a Single lobby leaves the lobby. The original response is
					// then passed to ShowErrorIfExists 0.1 after the leave has answered.
					LeaveBattle(ArenaModel.JoinedBattle.ExistingId, (success) => {
						MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () => {
							NetworkCommandsProcessor.ShowErrorIfExists(responseData);
						});
					});
				}
			}
			return;
		}

		// The bet is taken from the base of the general chosen for the battle. That base id is
		// recorded so ReturnBet later adds the bet back to the same base.
		if(ArenaModel.JoinedBattle.Bet != null)
		{
			IReadonlyBaseModel thisBase = PlayerModel.CurrPlayer.GetGeneralById(ArenaModel.CurrentGeneralIdForBattle, false).OwnBase;
			ArenaModel.JoinedBattle.Bet.SubtractFromPlayer(thisBase.Id, PlayerModel.CurrPlayer.Id, false);
			ArenaModel.OnBetTakenFromBase(thisBase.Id);
		}
		ArenaModel.SetPlayerReady (true);
	}

	/// <summary>
	/// True while GetUnready performs its leave-then-rejoin sequence in a Battle lobby.
	/// </summary>
	public static bool RejoiningBattle { get; private set; }
	// Make player Unready in case of team battle.
	// Rejoin battle in the case of improved arena battle.
	public static void GetUnready(Action<bool> OnResponse = null)
	{
		AppUtils.Assert(ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single,
		                "Player cant go unready on single battles");

		if(ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
		{
			CommandData data = new CommandData(ServerCommand.LordBattleTeamUnReady);
			// A Team lobby sends its BattleTeamId, not ExistingId.
			data.SetString("battleTeamId", ArenaModel.JoinedBattle.BattleTeamId);
			NetworkCommandsProcessor.SendToServer(data,
			                                      OnUnreadyResponse, (responseData, requestData) => {
				if(OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData));
			});
		}
		else
		{
			// The id is captured before leaving because the leave response clears the joined
			// battle. JoinBattle must still find this id in the invitation, arena or quest lists,
			// or its assert fails. A failure of either step is reported as false.
			string battleToRejoin = ArenaModel.JoinedBattleId;
			RejoiningBattle = true;
			LeaveBattle(battleToRejoin, (success) => {
				if(success == false)
				{
					RejoiningBattle = false;
					if(OnResponse != null) OnResponse(false);
					return;
				}
				JoinBattle(battleToRejoin, rejoinSuccess => {
					RejoiningBattle = false;
					if(OnResponse != null) OnResponse(rejoinSuccess);
				});
			});
		}
	}
	
	/// <summary>
	/// On success the bet is returned before the player is marked not ready. ReturnBet itself does
	/// not check status.
	/// </summary>
	private static void OnUnreadyResponse(CommandData responseData, CommandData requestData)
	{
		if(ShowErrorIfExistsArenaSpecific(responseData))
		{
			if(LeaveBattleIfBattleFinishedOnServer(responseData))
				return;

			return;
		}

		// Return bet
		ReturnBet ();

		ArenaModel.SetPlayerReady (false);
	}

	/// <summary>
	/// Adds the bet back to the base recorded when it was taken, not to the current general's base.
	/// </summary>
	private static void ReturnBet()
	{
		if(ArenaModel.JoinedBattle.Bet != null)
			ArenaModel.JoinedBattle.Bet.AddToPlayer(ArenaModel.BetTakenFromBase, PlayerModel.CurrPlayer.Id);
	}

	/// <summary>
	/// False with no battle, once it has started, or in a Single lobby. Team lobbies always allow
	/// inviting. A Battle lobby allows it only when the owner name is empty or is the current
	/// player.
	/// </summary>
	public static bool InviteAllowed {get{
		if (ArenaModel.JoinedBattle == null)
			return false;
		
		if (ArenaModel.JoinedBattleStarted)
			return false;
		
		if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single)
			return false;
		
		return (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
				|| string.IsNullOrEmpty(ArenaModel.JoinedBattle.OwnerName) || ArenaModel.JoinedBattle.OwnerName == PlayerModel.CurrPlayer.Name;
	}}
	/// <summary>
	/// Team lobbies send BattleTeamInviteUser and Battle lobbies send
	/// BattleTeamInviteUserFromBossCard. A successful invite is recorded as an outgoing invitation
	/// for playerName.
	/// </summary>
	public static void Invite(string playerName, Action<bool> OnResponse = null)
	{
		AppUtils.Assert (ArenaModel.JoinedBattle != null, "Cant invite, no battle joined");
		AppUtils.Assert (ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single, "Cant invite to single battle");

		ServerCommand cmd;
		// For badgood/goodall battles we do not check that the owner invites. This is handled on server.
		// Multiple owners can invite, and players who are not owners cant invite - just silently ignore.
		if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
		{
			cmd = ServerCommand.BattleTeamInviteUser;
		}
		else
		{
			cmd = ServerCommand.BattleTeamInviteUserFromBossCard;
		}
		CommandData data = new CommandData (cmd);
		data.SetString ("name", playerName);
		data.SetString (PresetBattleModel.GetBattleIdMessageField (ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
		NetworkCommandsProcessor.SendToServer (data, (responseData, requestData) => {
			OnInviteResponse(responseData, requestData, playerName);
		}, (responseData, requestData) => {
			if(OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}
	
	static void OnInviteResponse(CommandData responseData, CommandData requestData, string playerName)
	{
		if(ShowErrorIfExistsArenaSpecific(responseData))
			return;
		ArenaModel.AddOutcomingInvitation(playerName);
	}

	/// <summary>
	/// Both battle and team invitation pushes arrive here and are stored as full battle models.
	/// </summary>
	static void OnInviteReceived(CommandData data)
	{
		ArenaModel.AddInvitation (new PresetBattleModel(data));
	}

	/// <summary>
	/// The kick is sent first. The tip is then shown for Battle lobbies only, as long as the saved
	/// setting still asks for it, and showing it updates that setting.
	/// </summary>
	public static void Kick(string playerName, Action<bool> OnResponse = null)
	{
		KickPrivate(playerName, OnResponse);
		if(ClientSavedSettings.ShouldShowPlayerIsKickingTip
		   && ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
		{
			PopUpController.Instance.showAlertWithMessageKey("KICK_USER_FROM_BATTLE_TIP");
			ClientSavedSettings.OnShownPlayerIsKickingTip();
		}
	}

	/// <summary>
	/// Team lobbies send DeleteUserFormBattle and Battle lobbies send KickBattleUser, in both cases
	/// with the player's username.
	/// </summary>
	static void KickPrivate(string playerName, Action<bool> OnResponse = null)
	{
		AppUtils.Assert (ArenaModel.JoinedBattle != null, "Cant kick, no battle joined");
		AppUtils.Assert (ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single, "Cant kick from single battle");

		ServerCommand cmd;
		if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
		{
			cmd = ServerCommand.DeleteUserFormBattle;
		}
		else
		{
			cmd = ServerCommand.KickBattleUser;
		}
		CommandData data = new CommandData (cmd);
		data.SetString (PresetBattleModel.GetBattleIdMessageField (ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
		data.SetString ("username", playerName);
		IsKicking = true;
		NetworkCommandsProcessor.SendToServer (data, (responseData, requestData) => {
			OnKickResponse(playerName, responseData, requestData);
		}, (responseData, requestData) => {
			if(OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}
	
	// Show error popup if responseData contains error.
	// Return true, if error is special in arena and should not be shown in admin popup.
	static bool ShowErrorIfExistsArenaSpecific (CommandData responseData)
	{
		string error = NetworkCommandsProcessor.GetError (responseData);

		if (error == "NOT_BATTLE_TEAM_OWNER")
		{
			// This error is normal on respawnable big battles - only few players can kick.
			return false;
		}
		if (error == "LEAVE_FINISHED_BATTLE_ERROR")
		{
			// This happens when the player is the only present in the bage battle, and other get killed/dissapear.
			// The player should wait until the bad/good battles automatically finishes and pays him the reward.
			return false;
		}
		if (error == "NO_RIGHTS_TO_KICK"
		    || error == AppGlobalConstants.ErrorCodes.NotBattleMember
		    || error == AppGlobalConstants.ErrorCodes.AleadyInBattle)
		{
			return true;
		}
		if (NetworkCommandsProcessor.ShowErrorIfExists (responseData))
		{
			return true;
		}
		return false;
	}

	private static void OnKickResponse(string playerName, CommandData responseData, CommandData requestData)
	{
		// Cleared before any early return, so automatic kicking can resume even after an error.
		IsKicking = false;

		if(ShowErrorIfExistsArenaSpecific(responseData))
		{
			if(LeaveBattleIfBattleFinishedOnServer(responseData))
				return;
			return;
		}

		if(ArenaModel.JoinedBattle == null)
			return;

		// Team lobbies drop the player locally at once. Battle lobbies only mark the player kicked
		// at the server time "servt", which starts the timeout that UpdateKicking checks.
		if(ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
		{
			ArenaModel.RemovePlayer(playerName);
		}
		else
		{
			ArenaModel.SetKicked(playerName, responseData.GetLong("servt"));
		}
	}

	/// <summary>
	/// The command follows the lobby type, and the response goes through the same handler as pushed
	/// user lists.
	/// </summary>
	public static void SendUpdatePlayersList(Action OnResponse = null)
	{
		AppUtils.Assert(ArenaModel.JoinedBattle != null, "Updating players list possible only when joined some battle");
		ServerCommand cmd;
		switch (ArenaModel.JoinedBattle.LobbyType)
		{
		case PresetBattleModel.LobbyTypeEnum.Single:
			cmd = ServerCommand.GetBattleSingleUsers;
			break;
		case PresetBattleModel.LobbyTypeEnum.Team:
			cmd = ServerCommand.GetBattleUsersTeam;
			break;
		default:
			cmd = ServerCommand.GetBattleUsers;
			break;
		}
		CommandData data = new CommandData(cmd);
		data.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
		NetworkCommandsProcessor.SendToServer(data,
		                                      OnUpdatePlayersResponse, (responseData, requestData) => {
			if(OnResponse != null) OnResponse();
		});
	}

	/// <summary>
	/// Handles both requested and pushed user lists. The battle id is the first non-empty of
	/// battleId, battleTeamId and battleSingleId, and lists for any other battle are ignored. The
	/// team size, kicked flag and received-before flag are captured before UpdatePlayers so changes
	/// can be detected afterwards.
	/// </summary>
	private static void OnUpdatePlayersResponse(CommandData responseData)
	{
		if(ArenaModel.JoinedBattle == null)
			return;

		string battleId = string.Empty;
		battleId = responseData.GetString("battleId", string.Empty);
		if(string.IsNullOrEmpty(battleId))
			battleId = responseData.GetString("battleTeamId", string.Empty);
		if(string.IsNullOrEmpty(battleId))
			battleId = responseData.GetString("battleSingleId", string.Empty);

		if(string.IsNullOrEmpty(battleId) || ArenaModel.JoinedBattle == null || ArenaModel.JoinedBattleId != battleId)
			return;

		ArrayList dataArray = responseData.GetArray ("users");
		List<BattleLobbyPlayerModel> players = new List<BattleLobbyPlayerModel>();
		for (int i = 0; i < dataArray.Count; i++)
		{
			players.Add(new BattleLobbyPlayerModel((CommandData)dataArray [i]));
		}

		var currPlayer = ArenaModel.GetCurrPlayerInLobby();
		int prevPlayersCountInTeam = currPlayer != null ? ArenaModel.GetPlayersCountByLobbyId(currPlayer.LobbyId) : 0;
		bool wasKicked = currPlayer != null && currPlayer.Kicked;

		bool prevReceived = ArenaModel.JoinedBattlePlayersReceived;

		ArenaModel.UpdatePlayers(players);
		currPlayer = ArenaModel.GetCurrPlayerInLobby();
		// A list without the current player clears the joined battle without a bet return. The
		// removal notice is shown unless LeaveBattle is in progress.
		if(currPlayer == null) // This can happen, if current player has exited lobby.
		{
			RemoveJoinedBattle(false);

			if(!IsLeavingBattle)
				BattleLobbyView.OnPlayerRemovedFromBattle();
		}
		else
		{
			// Alerts are raised only from the second list onward, so the first list never triggers
			// them. Example: a Team lobby shrinking from 3 to 2 members under the player's LobbyId
			// shows PLAYER_LEFT_YOUR_TEAM_TIP.
			if(prevReceived)
			{
				if(!wasKicked && currPlayer.Kicked 
					&& ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
				{
					PopUpController.Instance.showAlertWithMessageKey("KIKED_PREVENTATION");
				}
				else if(ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team
				        && prevPlayersCountInTeam > ArenaModel.GetPlayersCountByLobbyId(currPlayer.LobbyId))
				{
					PopUpController.Instance.showAlertWithMessageKey("PLAYER_LEFT_YOUR_TEAM_TIP");
				}
			}
		
			// In a Single lobby the first received list automatically sends ready with the stored
			// general.
			if(!prevReceived && ArenaModel.JoinedBattle.LobbyType== PresetBattleModel.LobbyTypeEnum.Single)
			{
				// Path that is activated once
				SendGetReady(ArenaModel.CurrentGeneralIdForBattle);
			}
		}
	}

    /// <summary>
    /// Adapts the single-argument handler to the two-argument signature SendToServer expects.
    /// </summary>
    private static void OnUpdatePlayersResponse(CommandData responseData, CommandData requestData)
	{
		OnUpdatePlayersResponse (responseData);
	}

	/// <summary>
	/// Battle lobbies only. For each kicked player who is still not Ready, a final kick is sent
	/// once KickedAt + 15000 + 800 &lt;= ServerTick. Example: KickedAt 100000 becomes eligible at
	/// 115800. KickPrivate sets IsKicking, so at most one kick is sent per pass.
	/// </summary>
	private static void UpdateKicking()
	{
		if (ArenaModel.JoinedBattle == null)
			return;
		
		if (ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Battle)
			return;
		
		for (int i = 0; i < ArenaModel.PlayersCount; i++) 
		{
			BattleLobbyPlayerModel player = ArenaModel.GetPlayer(i);
			if(player.Kicked == false)
				continue;
			if(player.IsReady)
				continue;
			if(player.KickedAt + KickingTimeout
				+ 800 > AppGlobalVariables.ServerTick)
				continue;
			
			if(!IsKicking)
				KickPrivate(player.UserName);
		}
	}

	/// <summary>
	/// Returns None with no battle or when the player is not in the list, and GettingReady while
	/// not Ready. In Battle lobbies a Ready player stays in OtherPlayersGettingReady and never
	/// reaches SearchingOpponents. Single and Team lobbies move to SearchingOpponents once
	/// GetTeamReadyness holds.
	/// </summary>
	public static JoinedBattleState GetState()
	{
		if (ArenaModel.JoinedBattle == null)
			return JoinedBattleState.None;

		BattleLobbyPlayerModel currPlayer = ArenaModel.GetCurrPlayerInLobby();
		if (currPlayer == null)
			return JoinedBattleState.None;
		if (currPlayer.IsReady == false)
			return JoinedBattleState.GettingReady;

		if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
			return JoinedBattleState.OtherPlayersGettingReady;

		if (!GetTeamReadyness())
			return JoinedBattleState.OtherPlayersGettingReady;

		return JoinedBattleState.SearchingOpponents;
	}

	/// <summary>
	/// Every listed player must be Ready, so an empty list passes this loop. A Team lobby also
	/// needs at least MinTeamMembersForReady players; for example, a minimum of 3 with two Ready
	/// players returns false.
	/// </summary>
	public static bool GetTeamReadyness()
	{
		for (int i = 0; i < ArenaModel.PlayersCount; i++)
		{
			if (!ArenaModel.GetPlayer(i).IsReady)
				return false;
		}

		if (ArenaModel.JoinedBattle != null 
		    && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team
		    && ArenaModel.JoinedBattle.AutoJoinConfig != null
		    && ArenaModel.JoinedBattle.AutoJoinConfig.MinTeamMembersForReady > ArenaModel.PlayersCount)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The asserts read the State cached by the last Update, not a fresh GetState. Single lobbies
	/// send BattleSingleChangeReqirements and all others send BattleTeamChangeReqirements.
	/// Restrictions are cleared locally only after a success.
	/// </summary>
	public static void RemoveLevelRestrictions(Action<bool> onResponse)
	{
		AppUtils.Assert (ArenaModel.JoinedBattle != null, "Remove restrictions possible only when joined some battle");
		AppUtils.Assert (State == JoinedBattleState.SearchingOpponents, "Remove restrictions possible only when searching opponents");
		AppUtils.Assert (ArenaModel.SearchRestrictionsExist, "Remove restrictions possible only when searching opponents");

		ServerCommand cmd;
		switch(ArenaModel.JoinedBattle.LobbyType)
		{
		case PresetBattleModel.LobbyTypeEnum.Single:
			cmd = ServerCommand.BattleSingleChangeReqirements;
			break;
		default:
			cmd = ServerCommand.BattleTeamChangeReqirements;
			break;
		}

		CommandData data = new CommandData(cmd);
		data.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
		NetworkCommandsProcessor.SendToServer(data,
		                                      OnRemoveRestrictionsResponse, (responseData, requestData) => {
			if(onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
		});
	}

	private static void OnRemoveRestrictionsResponse(CommandData responseData, CommandData requestData)
	{
		if(ShowErrorIfExistsArenaSpecific(responseData))
			return;

		ArenaModel.RemoveRestrictions ();
	}
	
	public static void SetGeneralForBattle(long lordId)
	{
		BattleLobbyPlayerModel currPlayer = ArenaModel.GetCurrPlayerInLobby ();
		if(currPlayer != null && currPlayer.IsReady) // We have already entered Ready state and do not update lord for battle.
			return;
		ArenaModel.SetGeneralForBattle (lordId);
	}

	/// <summary>
	/// Expiration runs first so later steps see a cleared battle. State is refreshed before the
	/// immediate-start check, which reads it.
	/// </summary>
	public static void Update()
	{
		UpdateBattleExpiration ();
		UpdateKicking();
		UpdateBattleState();
		UpdateStartImmediatelyOnClient ();
	}

	private static void UpdateBattleExpiration()
	{
		// An expired joined battle is cleared with a bet return and an alert.
		if (ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.EndTime < AppGlobalVariables.ServerTick)
		{
			RemoveJoinedBattle(true);
			PopUpController.Instance.showAlertWithMessageKey("JOINED_BATTLE_EXPIRED");
		}

		// After each removal the index steps back so the entry now at that position is checked.
		// The count is read again on every pass.
		for (int i = 0; i < ArenaModel.ArenaBattlesCount; i++)
		{
			if(ArenaModel.GetArenaBattle(i).EndTime < AppGlobalVariables.ServerTick)
			{
				ArenaModel.RemoveBattle(ArenaModel.GetArenaBattle(i).ExistingId);
				i--;
			}
		}

		for (int i = 0; i < ArenaModel.QuestBattlesCount; i++)
		{
			if(ArenaModel.GetQuestBattle(i).EndTime < AppGlobalVariables.ServerTick)
			{
				ArenaModel.RemoveQuestBattle(ArenaModel.GetQuestBattle(i).ExistingId);
				i--;
			}
		}
	}

	/// <summary>
	/// Cached once per Update by UpdateBattleState, and read by callers between updates.
	/// </summary>
	public static JoinedBattleState State { get; private set;}
	static void UpdateBattleState()
	{
		JoinedBattleState prevState = State;
		State = GetState ();

		// Only the transition into SearchingOpponents stamps the search start, which the countdown
		// to an immediate start measures from.
		if (State == JoinedBattleState.SearchingOpponents &&
				prevState != JoinedBattleState.SearchingOpponents)
		{
			ArenaModel.SetStartSearchingTime(AppGlobalVariables.ServerTick);
		}
	}

    /// <summary>
    /// True only in Battle lobbies. The current player must be Ready, and the target must be
    /// listed, NotReady, not already kicked, not the owner and not the current player.
    /// </summary>
    public static bool CanKickFromCurrBattle(string userName)
    {
        if (ArenaModel.JoinedBattle == null)
            return false;

        if (userName == AstroLords.Player.PlayerModel.CurrPlayer.Name)
            return false;

        var currPlayerInBattle = ArenaModel.GetCurrPlayerInLobby();
        if (currPlayerInBattle == null || currPlayerInBattle.IsReady == false)
            return false;

        var playerToKick = ArenaModel.GetPlayer(userName);
        if (playerToKick == null)
            return false;

        if (playerToKick.Status != BattleLobbyPlayerModel.StatusInBattle.NotReady)
            return false;

        if (playerToKick.Kicked)
            return false;

        if (ArenaModel.JoinedBattle.OwnerName == userName)
            return false;

        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
            return true;

        return false;
    }

	
	/// <summary>
	/// -1 with no battle or no config, which disables the automatic start. 0 for the training
	/// tutorial. Otherwise the configured seconds times 1000, so 30 gives 30000.
	/// </summary>
	public static long StartImmediatelyDuration{get
		{
			if(ArenaModel.JoinedBattle == null)
				return -1;

			if(ArenaModel.JoinedBattle.Type == BattleType.TrainingTutorial)
				return 0;

			BattleTypeConfig config = ConfigAutoJoinBattle.GetBattleCreationConfig(ArenaModel.JoinedBattle.VsAlien, ArenaModel.JoinedBattle.Type);
			if(config != null)
				return config.TimeBeforeImmediatelyStart * 1000;
			return -1;
		}}

	/// <summary>
	/// Example: StartSearching 50000 + duration 30000 - ServerTick 70000 leaves 10000.
	/// </summary>
	public static long RemainingTimeBeforeStartImmediately{get
		{
			return ArenaModel.StartSearching + StartImmediatelyDuration - AppGlobalVariables.ServerTick;
		}}

	/// <summary>
	/// Sends the immediate start once the countdown reaches zero. It is skipped when a request is
	/// already in flight or the battle is already marked as sent.
	/// </summary>
	static void UpdateStartImmediatelyOnClient()
	{
		if (State != JoinedBattleState.SearchingOpponents)
			return;
		if (StartImmediatelyDuration < 0)
			return;
		if (RemainingTimeBeforeStartImmediately > 0)
			return;
		if(_startImmediatelySent)
			return;
		if (ArenaModel.JoinedBattle == null || ArenaModel.JoinedBattle.StartImmediatelySent == true)
			return;

		StartImmediately();
	}

	/// <summary>
	/// True when the MoreActions quest is missing or still Started, and false otherwise.
	/// </summary>
	public static bool GetOnlyTrainingAccessible()
	{
		QuestModel quest = QuestsModel.Instance.GetQuestByName (QuestsConfig.MoreActions, true);
		if(quest == null) // Quests were not loaded for this account
			return true;
		if(quest.Status == QuestStatus.Started) // VS Alien battles should be in the "only training accessible" mode
			return true;
		return false;
	}

	/// <summary>
	/// Scratch lists and limits shared by the recursive search below. They are static, so only one
	/// search can run at a time, and each public call clears them first.
	/// </summary>
	static List<BattleLobbyPlayerModel> _team1ToCreate = new List<BattleLobbyPlayerModel>();
	static List<BattleLobbyPlayerModel> _team2ToCreate = new List<BattleLobbyPlayerModel>();
	static List<BattleLobbyPlayerModel> _playersToPutInTeam = new List<BattleLobbyPlayerModel> ();
	static int _requiredTeamsCount;
	static int _requiredPlayersInTeam;
	/// <summary>
	/// Two teams are needed unless the battle is TrainingTutorial or Duel. The minimum team size
	/// comes from the auto-join mode config, chosen by whether search restrictions have been
	/// removed. Without that config it is 0, which the recursion accepts at once.
	/// </summary>
	public static bool EnoughPlayersToStartImmediately()
	{
		if(ArenaModel.JoinedBattle == null || State != JoinedBattleState.SearchingOpponents)
			return false;
		
		int requiredTeamsCount = 2;
		if(ArenaModel.JoinedBattle.Type == BattleType.TrainingTutorial
		   || ArenaModel.JoinedBattle.Type == BattleType.Duel)
		{
			requiredTeamsCount = 1;
		}

		int minTeamMembers = 0;
		if(ArenaModel.JoinedBattle.AutoJoinConfig != null)
		{
			minTeamMembers = ArenaModel.JoinedBattle.AutoJoinConfig.GetModeConfig(!ArenaModel.SearchRestrictionsExist).MinTeamMembersForStart;
		}

		return EnoughPlayersToStartImmediately (requiredTeamsCount, minTeamMembers, ArenaModel.Players);
	}


	/// <summary>
	/// Loads the pool with every player and runs the search with the given limits.
	/// </summary>
	public static bool EnoughPlayersToStartImmediately(int teamsCount, int requiredPlayersInTeam, IEnumerable<BattleLobbyPlayerModel> players)
	{
		_requiredTeamsCount = teamsCount;
		_requiredPlayersInTeam = requiredPlayersInTeam;
		
		_team1ToCreate.Clear ();
		_team2ToCreate.Clear ();
		_playersToPutInTeam.Clear ();
		
		foreach (BattleLobbyPlayerModel player in players) 
		{
			_playersToPutInTeam.Add(player);
		}
		
		return CreatingTeamsPossibleRecursive ();
	}

	/// <summary>
	/// Builds players from space-separated lobby ids and logs the result. Example: "a a b" with 2
	/// teams of 2 logs false, because the pair a,a fills one team and b alone cannot fill the
	/// other.
	/// </summary>
	public static void TestEnoughPlayersToStartImmediately(int teamsCount, int requiredPlayersInTeam, string lobbyIdsInput)
	{
		string[] lobbyIds = lobbyIdsInput.Split (' ');
		List<BattleLobbyPlayerModel> players = new List<BattleLobbyPlayerModel>();
		foreach (string id in lobbyIds) 
		{
			players.Add(new BattleLobbyPlayerModel(id));
		}
		bool enough = EnoughPlayersToStartImmediately (teamsCount, requiredPlayersInTeam, players);
		Debug.Log (string.Format("test creating {0} teams with {1} players from {2} - can create : {3}",
		                         teamsCount, requiredPlayersInTeam, lobbyIdsInput, enough));
	}
	
	/// <summary>
	/// Lists the lobby ids in the pool and in both teams, for debugging.
	/// </summary>
	private static string LogCurrState
	{get
		{
			string log = "Pool={";
			foreach(BattleLobbyPlayerModel plyer in _playersToPutInTeam)
				log += plyer.LobbyId + ",";
			log += "} team1={";
			foreach(BattleLobbyPlayerModel plyer in _team1ToCreate)
				log += plyer.LobbyId + ",";
			log += "} team2={";
			foreach(BattleLobbyPlayerModel plyer in _team2ToCreate)
				log += plyer.LobbyId + ",";
			log += "}";
			return log;
		}}
	
	/// <summary>
	/// Backtracking search. The whole group sharing the first pool player's LobbyId goes into team
	/// 1 and the search recurses; if that fails, the group is moved back and team 2 is tried, only
	/// when two teams are needed. Groups are never split, and teams may exceed the required size.
	/// Example: "a b c" with 2 teams of 1 ends with a and b in team 1 and c in team 2.
	/// </summary>
	private static bool CreatingTeamsPossibleRecursive () 
	{
		if (_team1ToCreate.Count >= _requiredPlayersInTeam &&
		    (_requiredTeamsCount < 2 || _team2ToCreate.Count >= _requiredPlayersInTeam)) 
		{
			return true;
		}
		
		if (_playersToPutInTeam.Count == 0) 
		{
			return false;
		}
		
		string firstPlayer = _playersToPutInTeam [0].LobbyId;

		AddTeamPlayersToTeam (firstPlayer, 0);
		
		if (CreatingTeamsPossibleRecursive ()) 
		{
			return true;
		}

		// Returned players are appended to the end of the pool. AddTeamPlayersToTeam matches by
		// LobbyId, so their position does not matter.
		RemoveTeamPlayersFromTeam (firstPlayer, 0);
		
		if (_requiredTeamsCount > 1) 
		{
			AddTeamPlayersToTeam (firstPlayer, 1);

			if (CreatingTeamsPossibleRecursive ()) 
			{
				return true;
			}

			RemoveTeamPlayersFromTeam (firstPlayer, 1);
		}

		return false;
	}
	
	/// <summary>
	/// Moves every member of the group with this LobbyId from the chosen team back to the pool,
	/// scanning backwards so RemoveAt does not skip entries.
	/// </summary>
	static void RemoveTeamPlayersFromTeam (string lobbyId, int teamInd)
	{
		List<BattleLobbyPlayerModel> added = teamInd == 0? _team1ToCreate: _team2ToCreate;
		for (int i = added.Count - 1; i >= 0; i-- )
		{
			if (added[i].LobbyId == lobbyId)
			{
				_playersToPutInTeam.Add(added[i]);
				added.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Moves every pool player with this LobbyId into team 0 or team 1, scanning backwards so
	/// RemoveAt does not skip entries.
	/// </summary>
	static void AddTeamPlayersToTeam (string lobbyId, int teamInd)
	{
		List<BattleLobbyPlayerModel> target = teamInd == 0? _team1ToCreate: _team2ToCreate;;
		for (int i = _playersToPutInTeam.Count - 1; i >= 0; i--)
		{
			if (_playersToPutInTeam[i].LobbyId == lobbyId)
			{
				target.Add(_playersToPutInTeam[i]);
				_playersToPutInTeam.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// True only when the current player's lobby entry uses this lord id and is in Ready status.
	/// </summary>
	public static bool CantainIsReady(long id)
	{
		BattleLobbyPlayerModel currPlayer = ArenaModel.GetPlayer(PlayerModel.CurrPlayerName);
		if(currPlayer == null)
			return false;
		return currPlayer.LordId == id && currPlayer.Status == BattleLobbyPlayerModel.StatusInBattle.Ready;
	}
	
	/// <summary>
	/// The states GetState returns, in the order a player passes through them.
	/// </summary>
	public enum JoinedBattleState
	{
		None,
		GettingReady,
		OtherPlayersGettingReady,
		SearchingOpponents,
	}
}
