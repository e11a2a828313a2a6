/*
 * A ship stuck in a bog: shown with the bog view until the effect ends.
 */
using Battle.Effects.View;

namespace Battle.Effects
{
    public class BogEffect : EffectOnShip
    {
        public BogEffect(ShipBase ship, long endTime) : base(ship, EffectType.Bog, endTime)
        {
        }

        public override bool IsNegative
        {
            get { return true; }
        }

        protected override EffectOnShipView CreateView()
        {
            return Resources.GetBogOnShipEffect();
        }
    }
}
