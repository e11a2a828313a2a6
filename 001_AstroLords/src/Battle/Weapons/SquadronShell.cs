/*
 * A flight of bombers or fighters sent as one shell along its trajectory.
 */
using Astrolords.Datatypes;

namespace Battle.Weapons
{
    public class SquadronShell : RegularShell
    {
        public SquadronShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        protected override PoolItem CreateView()
        {
            return ShellType == EntityType.Fighter ? Resources.GetFightersGameObject() : Resources.GetBombersGameObject();
        }
    }
}
