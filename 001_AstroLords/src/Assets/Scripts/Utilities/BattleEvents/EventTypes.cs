/*
 * Event kinds written into a replay beside the battle's own events (BattleEventType). A replay
 * starts with EventReplayStarted; its number lies outside the battle event numbers.
 */
namespace Assets.Scripts.Utilities.BattleEvents
{
    public enum EventTypes
    {
        EventReplayStarted = 100
    }
}
