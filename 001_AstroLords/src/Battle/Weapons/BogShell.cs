/*
 * A shell that turns into a bog where it lands: when it explodes the bog field of the deploy
 * radius stays for the deploy time (ms) the server sent.
 */
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Battle.Effects.View;

namespace Battle.Weapons
{
    public class BogShell : ConstructionShell
    {
        private int _deployRadius = -1;
        private long _deployTime = -1;

        public BogShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        public void SetDeployParams(int deployRadius, long deployTime)
        {
            _deployRadius = deployRadius;
            _deployTime = deployTime;
        }

        public override void Destroy(bool explode)
        {
            base.Destroy(explode);
            if (!explode || _deployRadius <= 0 || _deployTime <= 0 || Resources == null)
            {
                return;
            }

            ZoneEffectView bog = Resources.GetBogZoneEffect();
            if (bog != null)
            {
                bog.Show(Position, _deployRadius, AppGlobalVariables.ServerTick + _deployTime);
            }
        }
    }
}
