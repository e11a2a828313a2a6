/*
 * Between login and logout, routes the battle pushes: a started battle (StartBattle 2001) is
 * entered, and every battle result the client receives (live or from a replay) goes to the
 * BattleResultController, which stacks the results until they can be shown.
 */
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using Battle;

public static class BattleStackController
{
    private static bool _subscribed;

    public static void SubscribeEvents()
    {
        BattleResultController.Create();
        if (_subscribed)
        {
            return;
        }
        _subscribed = true;
        NetworkCommandsProcessor.Instance.OnStartBattle += OnStartBattle;
        BattleNetworkCommandsProcessor.OnBattleResults += OnBattleResults;
    }

    public static void UnsubscribeEvents()
    {
        if (_subscribed)
        {
            NetworkCommandsProcessor.Instance.OnStartBattle -= OnStartBattle;
            BattleNetworkCommandsProcessor.OnBattleResults -= OnBattleResults;
            _subscribed = false;
        }
        BattleResultController.Destroy();
    }

    private static void OnStartBattle(CommandData data)
    {
        if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(data)))
        {
            return;
        }
        BattleClient.EnterBattle(data);
    }

    private static void OnBattleResults(CommandData data)
    {
        if (BattleResultController.Instance != null)
        {
            BattleResultController.Instance.FinishBattleResponse(data);
        }
    }
}
