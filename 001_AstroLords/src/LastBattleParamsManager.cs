/*
 * Remembers the last battle the player went into from a lobby: its kind, bet, enemies and
 * respawn mode (OnStartBattle) and the player's teammates in it (OnPlayersReceivedOnStartBattle).
 * PlayAgain creates the same kind of battle anew, inviting those teammates to a team battle.
 */
using System.Collections.Generic;
using Arena;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using AstroLords.Domain;
using Battle;

public static class LastBattleParamsManager
{
    private static bool _known;
    private static BattleType _type;
    private static EntityContainer _bet;
    private static bool _vsAliens;
    private static PresetBattleModel.LobbyTypeEnum _lobbyType;
    private static readonly List<string> _teammates = new List<string>();

    public static bool CanPlayAgain
    {
        get { return _known && _lobbyType != PresetBattleModel.LobbyTypeEnum.Battle; }
    }

    public static void OnStartBattle(PresetBattleModel joinedBattle)
    {
        _teammates.Clear();
        _known = joinedBattle != null;
        if (!_known)
        {
            return;
        }
        _type = joinedBattle.Type;
        _bet = joinedBattle.Bet != null ? joinedBattle.Bet.Clone() : new EntityContainer(false);
        _vsAliens = joinedBattle.VsAlien;
        _lobbyType = joinedBattle.LobbyType;

        // The lobby still lists the player's team while its battle starts.
        foreach (BattleLobbyPlayerModel player in ArenaModel.Players)
        {
            if (!player.IsCurrent && !string.IsNullOrEmpty(player.UserName))
            {
                _teammates.Add(player.UserName);
            }
        }
    }

    /// <summary>
    /// Keeps as teammates only the lobby players who fight on the player's side.
    /// </summary>
    public static void OnPlayersReceivedOnStartBattle()
    {
        BattleInstance battle = BattleInstance.Instance;
        if (!_known || battle == null || battle.shipManager == null || battle.shipManager.CurrentShip == null)
        {
            return;
        }

        ShipBase current = battle.shipManager.CurrentShip;
        List<string> alliedNames = new List<string>();
        foreach (ShipBase ship in battle.shipManager.ShipsDeadAndAlive)
        {
            if (ship != current && !ship.IsBot && ship.UserTeam == current.UserTeam)
            {
                alliedNames.Add(ship.UserNameWithoutGeneral);
            }
        }
        _teammates.RemoveAll(name => !alliedNames.Contains(name.ToUpper()));
    }

    /// <summary>
    /// Creates a battle like the last one and opens its lobby; false when there is none to repeat.
    /// </summary>
    public static bool PlayAgain()
    {
        if (!CanPlayAgain || ArenaModel.JoinedBattle != null)
        {
            return false;
        }

        bool team = _lobbyType == PresetBattleModel.LobbyTypeEnum.Team;
        List<string> teammates = new List<string>(_teammates);
        WaitingTimerPopup.Show();
        ArenaController.CreateBattle(_type, _bet, _vsAliens, team, delegate(bool created)
        {
            WaitingTimerPopup.Hide();
            if (!created)
            {
                return;
            }
            if (team)
            {
                foreach (string teammate in teammates)
                {
                    ArenaController.Invite(teammate);
                }
            }
            BattleLobbyView.ShowFromPresetBattle();
        });
        return true;
    }
}
