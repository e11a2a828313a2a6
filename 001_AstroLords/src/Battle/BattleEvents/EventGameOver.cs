/*
 * Signals the end of the battle to the interface. The constructor reads nothing from the command,
 * and Execute calls the battle GUI's loss handler when a GUI exists; otherwise it does nothing.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Battle;
using Battle.BattleEvents;
using UnityEngine;

using AstroLords.Player;

namespace Battle.BattleEvents
{
    public class EventGameOver : Battle.BattleEvents.BattleEvent
    {
        private readonly bool _winner;
        private readonly List<GameOverPlayer> playersList = new List<GameOverPlayer>();

        public EventGameOver(Astrolords.Datatypes.CommandData data, long battleServerTime) : base(data, battleServerTime)
        {

        }

        public override void Execute()
        {
            if(BattleGUI.Instance != null){
                BattleGUI.Instance.OnPlayerLoose();
            }
        }
    }
}
