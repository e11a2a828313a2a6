/*
 * Hides a ship. Ships of the player's team (and every ship in a replay) fade to a faint outline;
 * other ships disappear until the effect ends.
 */
using Battle;

namespace Battle.Effects
{
    public class Invisibility : EffectOnShip
    {
        private bool _partly;

        public Invisibility(ShipBase ship, long endTime) : base(ship, EffectType.Invisibility, endTime)
        {
        }

        public override void Start()
        {
            base.Start();
            _partly = BattleRepeatController.ReplayIsPlaying || Ship.IsCurrent || Ship.OnOurTeam;
            if (_partly)
            {
                Ship.View.StartMakingPartlyInvisible();
            }
            else
            {
                Ship.IsVisible = false;
            }
        }

        public override void Stop()
        {
            base.Stop();
            if (Ship.IsDestroyed)
            {
                return;
            }
            if (_partly)
            {
                Ship.View.StartMakingVisible();
            }
            else
            {
                Ship.IsVisible = true;
            }
        }
    }
}
