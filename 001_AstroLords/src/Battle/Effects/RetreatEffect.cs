/*
 * A ship retreating from the battle: its GUI counts down to endTime. When it ends on the player's
 * own ship, the ship has left the battle (ShipBase shows the defeat screen).
 */
namespace Battle.Effects
{
    public class RetreatEffect : EffectOnShip
    {
        public RetreatEffect(ShipBase ship, long endTime) : base(ship, EffectType.Retreat, endTime)
        {
        }

        public override void Start()
        {
            base.Start();
            Ship.StartRetreat(endTime);
        }

        public override void Stop()
        {
            base.Stop();
            Ship.EndRetreat();
        }
    }
}
