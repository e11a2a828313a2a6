/*
 * A shell drawn by a pooled view that flies along its trajectory and faces its flight direction.
 * Destroy returns the view to the pool, after placing the shell type's explosion when it explodes.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.Weapons
{
    /// <summary>
    /// As an IUpdatable, each Update moves the shell along its trajectory and redraws it.
    /// </summary>
    public class RegularShell : Shell, IUpdatable
    {
        /// <summary>
        /// Null when no resource container exists or after ReleaseView, so every method that uses
        /// it checks for null first.
        /// </summary>
        protected PoolItem View { get; private set; }

        public RegularShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        /// <summary>
        /// Subclasses override this to pick their own pooled view, such as the construction shell,
        /// mine or squadron views.
        /// </summary>
        protected virtual PoolItem CreateView()
        {
            return Resources.GetRegularShellGameObject(ShellType);
        }

        public override void Init(int bulletsLeft, int shooterShipId)
        {
            base.Init(bulletsLeft, shooterShipId);
            // Without this check, a second Init would take a second view from the pool.
            if (View == null && Resources != null)
            {
                View = CreateView();
            }
            // Placing the shell at once keeps the view from showing at a stale spot until the
            // first Update.
            MoveAlongTrajectory();
        }

        void IUpdatable.Update(long battleTime)
        {
            MoveAlongTrajectory();
        }

        private void MoveAlongTrajectory()
        {
            if (ShellTrajectory != null)
            {
                // Without a trajectory, Position keeps whatever was last set.
                Position = ShellTrajectory.GetAtServerTime();
            }
            PlaceView();
        }

        public override void UpdatePosition(Vector2 position, Vector2 direction)
        {
            base.UpdatePosition(position, direction);
            PlaceView();
        }

        protected void PlaceView()
        {
            if (View == null)
            {
                return;
            }
            Vector3 position = Position;
            Vector3 direction = Direction;
            View.transform.position = position;
            // Using Vector3.forward as the up vector turns the view in the battle plane, so it
            // faces its flight direction.
            View.transform.LookAt(position + direction, Vector3.forward);
        }

        protected void ReleaseView()
        {
            if (View != null)
            {
                // Clearing View means a second Destroy or ReleaseView pushes nothing more to the
                // pool.
                Pool.Instance.Push(View);
                View = null;
            }
        }

        protected void ShowExplosion()
        {
            if (Resources == null)
            {
                return;
            }
            PoolItem explosion = Resources.GetExplosionGameObject(ShellType);
            if (explosion != null)
            {
                // The explosion is only placed here and is not tracked by the shell afterwards.
                explosion.transform.position = Position;
            }
        }

        public override void Destroy(bool explode)
        {
            if (explode)
            {
                ShowExplosion();
            }
            ReleaseView();
        }
    }
}
