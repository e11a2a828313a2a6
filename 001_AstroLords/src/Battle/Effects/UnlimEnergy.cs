/*
 * Gives a ship unlimited energy until the effect ends.
 */
using Battle.Effects.View;

namespace Battle.Effects
{
    public class UnlimEnergy : EffectOnShip
    {
        public UnlimEnergy(ShipBase ship, long endTime) : base(ship, EffectType.UnlimEnergy, endTime)
        {
        }

        protected override EffectOnShipView CreateView()
        {
            return Resources.GetUnlimEnergyEffect();
        }

        public override void Start()
        {
            base.Start();
            // Passes endTime on so the ship can time its unlimited energy itself. With no Stop
            // override here, ending the effect only detaches the view.
            Ship.StartUnlimEnergy(endTime);
        }
    }
}
