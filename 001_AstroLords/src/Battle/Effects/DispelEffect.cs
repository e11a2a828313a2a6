/*
 * Shows that a dispel protects a ship: a scaled view around it and the dispel indicator of its
 * GUI until the effect ends.
 */
using Battle.Effects.View;

namespace Battle.Effects
{
    public class DispelEffect : EffectOnShip
    {
        public DispelEffect(ShipBase ship, long endTime) : base(ship, EffectType.Dispel, endTime)
        {
        }

        protected override EffectOnShipView CreateView()
        {
            return Resources.CreateDispelInstance();
        }

        public override void Start()
        {
            base.Start();
            Ship.SetDispelIndicatorVisible(true);
        }

        public override void Stop()
        {
            base.Stop();
            Ship.SetDispelIndicatorVisible(false);
        }
    }
}
