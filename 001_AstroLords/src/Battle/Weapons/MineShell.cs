/*
 * A mine laid by a mine field: it lies (or drifts along its trajectory) until it is removed or
 * blows up with the mine explosion.
 */
using Astrolords.Datatypes;

namespace Battle.Weapons
{
    public class MineShell : RegularShell
    {
        public MineShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        protected override PoolItem CreateView()
        {
            return Resources.GetMineGameObject();
        }

        public override void Destroy(bool explode)
        {
            MineView mine = View as MineView;
            if (explode && mine != null)
            {
                // The mine returns itself to the pool as it explodes.
                mine.Explode();
                return;
            }
            ReleaseView();
        }
    }
}
