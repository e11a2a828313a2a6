/*
 * The debug overlay of the battle scene. Battle_Inited reports the battle that was just set up.
 */
using Assets.Scripts.AstroLords.Config;
using Battle;
using UnityEngine;

/// <summary>
/// Logs a one-line summary of the battle that was just set up, and exposes the enabled overlay
/// through a static Instance that is set on enable and cleared on disable.
/// </summary>
public class DebugView : MonoBehaviour
{
    public static DebugView Instance { get; private set; }

    private void OnEnable()
    {
        Instance = this;
    }

    private void OnDisable()
    {
        // An older overlay being disabled leaves a newer enabled one registered.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Battle_Inited()
    {
        BattleInstance battle = BattleInstance.Instance;
        if (battle == null)
        {
            return;
        }
        // The count includes dead ships as well as living ones.
        int ships = 0;
        foreach (ShipBase ship in battle.shipManager.ShipsDeadAndAlive)
        {
            ships++;
        }
        Debug.Log(string.Format("Battle inited: id {0}, type {1}, preset {2}, ships {3}, server time {4}",
                                battle.BattleID, battle.Type, battle.PresetName, ships, AppGlobalVariables.ServerTick));
    }
}
