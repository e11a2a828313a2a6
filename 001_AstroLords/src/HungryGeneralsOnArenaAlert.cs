/*
 * Warns the player on opening the arena (the fight scene without a battle) that lords without
 * microchips are hungry, so their skills give nothing in battle. Init hooks it to scene loads.
 */
using AstroLords.Domain;
using AstroLords.Player;

public static class HungryGeneralsOnArenaAlert
{
    private const string ArenaScene = "fight";
    private const string AlertKey = "GENERAL_ISHUNGRY";

    private static bool _inited;

    public static void Init()
    {
        if (_inited)
        {
            return;
        }
        _inited = true;
        Scene.OnSceneLoad += OnSceneLoad;
    }

    private static void OnSceneLoad(string scene)
    {
        if (scene != ArenaScene || BattleClient.BattleEntered || !HasHungryLords())
        {
            return;
        }
        PopUpController.Instance.showAlertWithMessageKey(AlertKey);
    }

    private static bool HasHungryLords()
    {
        if (PlayerModel.CurrPlayer == null)
        {
            return false;
        }
        foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLords)
        {
            if (lord != null && lord.IsHungry)
            {
                return true;
            }
        }
        return false;
    }
}
