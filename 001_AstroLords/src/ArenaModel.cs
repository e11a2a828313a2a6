/*
 * What the client knows of the arena: the open battles (quest battles apart), the invitations
 * received and sent, the lobby the player has joined with its players, and the lord chosen for
 * the next battle. Observers of PlayersListObservable hear of lobby player changes, of
 * ModelObservable of battle and invitation changes, of OutcomingInvitationsObservable of sent
 * invitations; OnBattlesChanged fires when the battle list is replaced or shortened.
 */
using System;
using System.Collections.Generic;
using Arena;
using Assets.Scripts.Common;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;

/// <summary>
/// All state is static and shared by the whole client. Reset returns it to its starting values and
/// notifies every observer. The mutators notify the observables tied to what they change, while
/// SetStartSearchingTime and OnBetTakenFromBase notify no one.
/// </summary>
public static class ArenaModel
{
    private static readonly List<PresetBattleModel> _arenaBattles = new List<PresetBattleModel>();
    private static readonly List<PresetBattleModel> _questBattles = new List<PresetBattleModel>();
    private static readonly List<PresetBattleModel> _invitations = new List<PresetBattleModel>();
    /// <summary>
    /// Names of players this client has invited. A name leaves the list once it shows up among the
    /// lobby players in UpdatePlayers, and the whole list empties when a lobby is joined or on
    /// Reset.
    /// </summary>
    private static readonly List<string> _outcomingInvites = new List<string>();
    private static readonly List<BattleLobbyPlayerModel> _players = new List<BattleLobbyPlayerModel>();

    public static readonly Observable PlayersListObservable = new Observable();
    public static readonly Observable ModelObservable = new Observable();
    public static readonly Observable OutcomingInvitationsObservable = new Observable();

    /// <summary>
    /// Raised by Reset, by UpdateBattles, and by RemoveBattle only when something was removed.
    /// Invitation changes and RemoveQuestBattle do not raise it.
    /// </summary>
    public static event Action OnBattlesChanged;

    /// <summary>
    /// -1 means no lord is chosen, and CurrentGeneralForBattle then returns null.
    /// </summary>
    private static long _currentGeneralIdForBattle = -1;

    public static PresetBattleModel JoinedBattle { get; private set; }

    public static bool JoinedBattlePlayersReceived { get; private set; }

    public static bool SearchRestrictionsExist { get; private set; }

    public static long StartSearching { get; private set; }

    /// <summary>
    /// -1 after Reset; only OnBetTakenFromBase changes it, and joining another lobby leaves it as
    /// it is.
    /// </summary>
    public static long BetTakenFromBase { get; private set; }

    public static void Reset()
    {
        _arenaBattles.Clear();
        _questBattles.Clear();
        _invitations.Clear();
        _outcomingInvites.Clear();
        _players.Clear();
        JoinedBattle = null;
        JoinedBattlePlayersReceived = false;
        // Restrictions hold again after Reset and after each SetJoinedBattle; only
        // RemoveRestrictions lifts them.
        SearchRestrictionsExist = true;
        StartSearching = 0;
        BetTakenFromBase = -1;
        _currentGeneralIdForBattle = -1;
        // Everything is cleared before any notification, so observers already read the empty
        // state.
        PlayersListObservable.NotifyObservers();
        OutcomingInvitationsObservable.NotifyObservers();
        ModelObservable.NotifyObservers();
        RaiseBattlesChanged();
    }

    private static void RaiseBattlesChanged()
    {
        if (OnBattlesChanged != null)
        {
            OnBattlesChanged();
        }
    }

    #region Lord for battle

    public static long CurrentGeneralIdForBattle
    {
        get { return _currentGeneralIdForBattle; }
    }

    public static LordInfo CurrentGeneralForBattle
    {
        get
        {
            if (_currentGeneralIdForBattle == -1 || PlayerModel.CurrPlayer == null)
            {
                return null;
            }
            return PlayerModel.CurrPlayer.GetGeneralById(_currentGeneralIdForBattle, false);
        }
    }

    public static void SetGeneralForBattle(long lordId)
    {
        _currentGeneralIdForBattle = lordId;
        ModelObservable.NotifyObservers();
    }

    #endregion

    #region Joined battle

    public static string JoinedBattleId
    {
        // An empty string when no lobby is joined; otherwise the id of the lobby's own kind, not
        // necessarily BattleId.
        get { return JoinedBattle != null ? JoinedBattle.ExistingId : string.Empty; }
    }

    /// <summary>
    /// Whether someone of the lobby is already fighting (or fell) in its battle.
    /// </summary>
    public static bool JoinedBattleStarted
    {
        get
        {
            // With no players, as right after SetJoinedBattle and before UpdatePlayers, this
            // reports false.
            foreach (BattleLobbyPlayerModel player in _players)
            {
                if (player.InBattle || player.Destroyed)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Under 0 while no immediate start is under way; the time left before it otherwise.
    /// </summary>
    public static long StartImmediatelyDelayRemainingTime
    {
        // Returns just two values: 0 once the joined battle has StartImmediatelySent, and -1
        // otherwise, including when no lobby is joined.
        get { return JoinedBattle != null && JoinedBattle.StartImmediatelySent ? 0 : -1; }
    }

    /// <summary>
    /// Passing null leaves the lobby. Players and sent invitations are dropped, and
    /// JoinedBattlePlayersReceived stays false until the next UpdatePlayers, while StartSearching
    /// and BetTakenFromBase are kept.
    /// </summary>
    public static void SetJoinedBattle(PresetBattleModel battle)
    {
        JoinedBattle = battle;
        JoinedBattlePlayersReceived = false;
        SearchRestrictionsExist = true;
        _players.Clear();
        _outcomingInvites.Clear();
        PlayersListObservable.NotifyObservers();
        OutcomingInvitationsObservable.NotifyObservers();
        ModelObservable.NotifyObservers();
    }

    public static void SetStartSearchingTime(long serverTime)
    {
        StartSearching = serverTime;
    }

    public static void RemoveRestrictions()
    {
        SearchRestrictionsExist = false;
        ModelObservable.NotifyObservers();
    }

    public static void OnBetTakenFromBase(long baseId)
    {
        BetTakenFromBase = baseId;
    }

    #endregion

    #region Lobby players

    public static IEnumerable<BattleLobbyPlayerModel> Players
    {
        get { return _players; }
    }

    public static int PlayersCount
    {
        get { return _players.Count; }
    }

    public static BattleLobbyPlayerModel GetPlayer(int index)
    {
        // The index must lie in 0 to PlayersCount - 1, or the list indexer throws.
        return _players[index];
    }

    public static BattleLobbyPlayerModel GetPlayer(string userName)
    {
        // Returns the first player with that name, or null.
        foreach (BattleLobbyPlayerModel player in _players)
        {
            if (player.UserName == userName)
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// Yields null whenever no lobby is joined, even if the name is in the list.
    /// </summary>
    public static BattleLobbyPlayerModel GetCurrPlayerInLobby()
    {
        if (JoinedBattle == null)
        {
            return null;
        }
        return GetPlayer(PlayerModel.CurrPlayerName);
    }

    /// <summary>
    /// Example: players with lobby ids "a", "a" and "b" give 2 for "a". A player whose data lacked
    /// lobbyId has their user name as lobby id, so they count alone.
    /// </summary>
    public static int GetPlayersCountByLobbyId(string lobbyId)
    {
        int count = 0;
        foreach (BattleLobbyPlayerModel player in _players)
        {
            if (player.LobbyId == lobbyId)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Replaces the lobby's players; a kick this client started stays marked on the player.
    /// </summary>
    public static void UpdatePlayers(List<BattleLobbyPlayerModel> players)
    {
        // This loop must run before _players is cleared, because GetPlayer searches the old list.
        // Example: old "x" kicked at 500 and new unkicked "x" give a new entry kicked at 500.
        foreach (BattleLobbyPlayerModel player in players)
        {
            BattleLobbyPlayerModel previous = GetPlayer(player.UserName);
            if (previous != null && previous.Kicked && !player.Kicked)
            {
                player.SetKicked(previous.KickedAt);
            }
        }
        _players.Clear();
        _players.AddRange(players);
        // Set even for an empty list, since receiving it is what counts.
        JoinedBattlePlayersReceived = true;

        foreach (BattleLobbyPlayerModel player in _players)
        {
            // AddOutcomingInvitation never stores a name twice, so one Remove takes a joined
            // player's name out completely.
            _outcomingInvites.Remove(player.UserName);
        }
        PlayersListObservable.NotifyObservers();
        OutcomingInvitationsObservable.NotifyObservers();
    }

    public static void RemovePlayer(string userName)
    {
        // An unknown name changes nothing and notifies no one.
        BattleLobbyPlayerModel player = GetPlayer(userName);
        if (player != null)
        {
            _players.Remove(player);
            PlayersListObservable.NotifyObservers();
        }
    }

    public static void SetKicked(string userName, long serverTime)
    {
        BattleLobbyPlayerModel player = GetPlayer(userName);
        if (player != null)
        {
            player.SetKicked(serverTime);
            PlayersListObservable.NotifyObservers();
        }
    }

    /// <summary>
    /// The status is changed locally, and observers are notified even when the current player is
    /// not in the lobby.
    /// </summary>
    public static void SetPlayerReady(bool ready)
    {
        BattleLobbyPlayerModel player = GetCurrPlayerInLobby();
        if (player != null)
        {
            player.Status = ready ? BattleLobbyPlayerModel.StatusInBattle.Ready : BattleLobbyPlayerModel.StatusInBattle.NotReady;
        }
        PlayersListObservable.NotifyObservers();
    }

    #endregion

    #region Invitations

    public static IEnumerable<PresetBattleModel> Invitations
    {
        get { return _invitations; }
    }

    public static int InvitationsCount
    {
        get { return _invitations.Count; }
    }

    public static PresetBattleModel GetInvitation(string id)
    {
        return Find(_invitations, id);
    }

    public static void AddInvitation(PresetBattleModel invitation)
    {
        // An invitation with the same ExistingId is replaced, and the new one moves to the end of
        // the list.
        PresetBattleModel existing = GetInvitation(invitation.ExistingId);
        if (existing != null)
        {
            _invitations.Remove(existing);
        }
        _invitations.Add(invitation);
        ModelObservable.NotifyObservers();
    }

    public static void RemoveInvitation(string id)
    {
        // Matches ExistingId only, unlike RemoveBattle, which also matches BattleId.
        if (_invitations.RemoveAll(b => b.ExistingId == id) > 0)
        {
            ModelObservable.NotifyObservers();
        }
    }

    public static List<string> OutcomingInvites
    {
        get { return _outcomingInvites; }
    }

    public static void AddOutcomingInvitation(string playerName)
    {
        if (!_outcomingInvites.Contains(playerName))
        {
            _outcomingInvites.Add(playerName);
            OutcomingInvitationsObservable.NotifyObservers();
        }
    }

    #endregion

    #region Battles

    /// <summary>
    /// Linear search by ExistingId that returns the first match, or null.
    /// </summary>
    private static PresetBattleModel Find(List<PresetBattleModel> battles, string id)
    {
        foreach (PresetBattleModel battle in battles)
        {
            if (battle.ExistingId == id)
            {
                return battle;
            }
        }
        return null;
    }

    public static IEnumerable<PresetBattleModel> ArenaAccessibleBattles
    {
        get { return _arenaBattles; }
    }

    public static int ArenaBattlesCount
    {
        get { return _arenaBattles.Count; }
    }

    public static PresetBattleModel GetArenaBattle(int index)
    {
        return _arenaBattles[index];
    }

    public static PresetBattleModel GetArenaBattle(string id)
    {
        return Find(_arenaBattles, id);
    }

    public static int QuestBattlesCount
    {
        get { return _questBattles.Count; }
    }

    public static PresetBattleModel GetQuestBattle(int index)
    {
        return _questBattles[index];
    }

    public static PresetBattleModel GetQuestBattle(string id)
    {
        return Find(_questBattles, id);
    }

    /// <summary>
    /// Replaces the known battles: quest battles go to their own list.
    /// </summary>
    public static void UpdateBattles(List<PresetBattleModel> battles)
    {
        // Both lists are rebuilt from scratch, so a battle missing from the new list disappears.
        // Example: three battles, one of them Quest, leave two arena battles and one quest battle.
        _arenaBattles.Clear();
        _questBattles.Clear();
        foreach (PresetBattleModel battle in battles)
        {
            if (battle.Type == BattleType.Quest)
            {
                _questBattles.Add(battle);
            }
            else
            {
                _arenaBattles.Add(battle);
            }
        }
        ModelObservable.NotifyObservers();
        RaiseBattlesChanged();
    }

    /// <summary>
    /// Forgets a battle shown in the arena or offered in an invitation.
    /// </summary>
    public static void RemoveBattle(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        // Matching BattleId as well lets an open battle's id also remove a single or team lobby
        // that carries that battleId beside its own id. Quest battles are left alone here.
        int removed = _arenaBattles.RemoveAll(b => b.ExistingId == id || b.BattleId == id);
        removed += _invitations.RemoveAll(b => b.ExistingId == id || b.BattleId == id);
        if (removed > 0)
        {
            ModelObservable.NotifyObservers();
            RaiseBattlesChanged();
        }
    }

    public static void RemoveQuestBattle(string id)
    {
        // This does not raise OnBattlesChanged.
        if (_questBattles.RemoveAll(b => b.ExistingId == id) > 0)
        {
            ModelObservable.NotifyObservers();
        }
    }

    #endregion
}
