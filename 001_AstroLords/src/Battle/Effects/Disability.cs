/*
 * Disables a ship: it is marked not enabled until the effect ends.
 */
using Battle.Effects.View;

namespace Battle.Effects
{
    public class Disability : EffectOnShip
    {
        public Disability(ShipBase ship, long endTime) : base(ship, EffectType.Disability, endTime)
        {
        }

        public override bool IsNegative
        {
            get { return true; }
        }

        protected override EffectOnShipView CreateView()
        {
            return Resources.GetDisabilityEffect();
        }

        public override void Start()
        {
            base.Start();
            // Runs after base.Start has attached the disability view, so the ship stays not
            // enabled until Stop.
            Ship.IsEnabled = false;
        }

        public override void Stop()
        {
            base.Stop();
            // Sets IsEnabled to true outright rather than restoring a value saved at Start.
            Ship.IsEnabled = true;
        }
    }
}
