/*
 * Between login and logout, passes every battle result the client receives (live or from a
 * replay) to the BattleResultController, which stacks them until they can be shown.
 */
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
        BattleNetworkCommandsProcessor.OnBattleResults += OnBattleResults;
    }

    public static void UnsubscribeEvents()
    {
        if (_subscribed)
        {
            BattleNetworkCommandsProcessor.OnBattleResults -= OnBattleResults;
            _subscribed = false;
        }
        BattleResultController.Destroy();
    }

    private static void OnBattleResults(CommandData data)
    {
        if (BattleResultController.Instance != null)
        {
            BattleResultController.Instance.FinishBattleResponse(data);
        }
    }
}
