/*
 * Applies a dispel to one ship. The constructor reads the initiator, target ship and end time as
 * longs, and Execute passes the end time to the target ship's dispel handler.
 */
using AstroLords.Battle;
using Battle;
using Battle.BattleEvents;
using Battle.Effects;

namespace Battle.BattleEvents
{
    public class EventDispel : BattleEvent
    {
        protected readonly long _initiatorShipId;
        protected readonly long _shipId;
        protected readonly long _endTime;

        public EventDispel(Astrolords.Datatypes.CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _initiatorShipId = data.GetLong("initiatorShipId");
            _shipId = data.GetLong("shipId");
            _endTime = data.GetLong("endTime");
        }

        public override void Execute()
        {
            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, true);

            // A ship not found by the manager makes this a no-op.
            if (ship == null)
            {
                return;
            }

            ship.OnDispelUsed(_endTime);
        }
    }
}
