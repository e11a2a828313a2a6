/*
 * Moves a ship out of the battle plane for a while: it is not enabled and is drawn with the
 * subspace overlay until the effect ends.
 */
namespace Battle.Effects
{
    public class AnotherDimension : EffectOnShip
    {
        public AnotherDimension(ShipBase ship, long endTime) : base(ship, EffectType.AnotherDimension, endTime)
        {
        }

        public override void Start()
        {
            base.Start();
            Ship.IsEnabled = false;
            Ship.View.IsEnabled = false;
        }

        public override void Stop()
        {
            base.Stop();
            Ship.IsEnabled = true;
            Ship.View.IsEnabled = true;
        }
    }
}
