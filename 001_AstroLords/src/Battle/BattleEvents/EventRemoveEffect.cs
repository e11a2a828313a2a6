/*
 * Removes one effect type from a ship. The constructor reads the ship id and, when present, the
 * effect type. Execute does nothing if the battle, the ship manager or the ship is missing.
 */
using AstroLords.Battle;
using Battle.Effects;
using Battle;
using Battle.BattleEvents;

namespace Battle.BattleEvents
{
    public class EventRemoveEffect : BattleEvent
    {
        protected readonly long _shipId;
        protected readonly EffectType _effectType;

        public EventRemoveEffect(Astrolords.Datatypes.CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _shipId = data.GetLong("shipId");
            // Without "effectType" the field keeps the enum's zero value, which is still passed to
            // RemoveEffect.
            if (data.ContainsKey("effectType"))
            {
                _effectType = (EffectType)data.GetInt("effectType");
            }
        }

        public override void Execute()
        {
            if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
            {
                return;
            }

            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, true);

            if (ship == null)
            {
                return;
            }

            ship.RemoveEffect(_effectType);
        }
    }
}
