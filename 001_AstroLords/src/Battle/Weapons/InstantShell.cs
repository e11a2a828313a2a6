/*
 * A shot with nothing to draw in flight (drones, dispel, invisibility, unlimited health or
 * energy): it only carries the shot's charge and is not kept. What it does arrives as its own
 * events (ship join, status effect).
 */
using Astrolords.Datatypes;

namespace Battle.Weapons
{
    public class InstantShell : Shell
    {
        public InstantShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        public override bool IsSingleUse
        {
            get { return true; }
        }
    }
}
