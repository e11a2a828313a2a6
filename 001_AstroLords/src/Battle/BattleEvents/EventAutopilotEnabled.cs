/*
 * Confirms to the autopilot controller that autopilot was enabled, but only when the command names
 * the ship this client controls; commands for other ships are ignored.
 */
using Battle;
using Battle.BattleEvents;

namespace Battle.BattleEvents
{
    /// <summary>
    /// Signalisation event
    /// </summary>
    public class EventAutopilotEnabled : BattleEvent
    {
        protected readonly long _shipId;

        public EventAutopilotEnabled(Astrolords.Datatypes.CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _shipId = data.GetLong("shipId");
        }

        public override void Execute()
        {
            // Returns quietly if the battle, its ship manager or the controlled ship is not set up
            // yet.
            if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null || BattleInstance.Instance.shipManager.CurrentShip == null)
                return;

            ShipBase ship = BattleInstance.Instance.shipManager.CurrentShip;

            if (ship.Id != _shipId)
                return;

            AutopilotController.OnAutopilotEnabledResponse(true);
        }
    }
}
