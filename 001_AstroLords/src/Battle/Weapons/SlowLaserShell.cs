/*
 * A laser that keeps burning from the shooter's ship (worm lasers, healing beams). The beam runs to
 * the shell's position on its trajectory, or to {"end": {x, y}}, and lasts until the shell ends.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.Weapons
{
    public class SlowLaserShell : Shell, IUpdatable
    {
        /// <summary>
        /// Null when the data has no "end"; the far end of the beam then comes only from the
        /// trajectory or from the position set in the constructor.
        /// </summary>
        private readonly Vector2? _end;
        /// <summary>
        /// The pooled beam; null when there are no resources, or after Destroy.
        /// </summary>
        private SlowLaser _beam;

        public SlowLaserShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
            if (data.ContainsKey("end"))
            {
                _end = data.GetVector2("end");
            }
        }

        public static bool IsHealing(EntityType shellType)
        {
            return shellType == EntityType.Healer || shellType == EntityType.HealthLaser;
        }

        public override void Init(int bulletsLeft, int shooterShipId)
        {
            base.Init(bulletsLeft, shooterShipId);
            if (Resources != null)
            {
                // Healer and HealthLaser get the healing beam; every other type gets the slow
                // laser.
                _beam = IsHealing(ShellType) ? Resources.GetHealingLaserGameObject() : Resources.GetSlowLaserGameObject();
            }
            // The beam is drawn at once, before the first Update.
            UpdateBeam();
        }

        void IUpdatable.Update(long battleTime)
        {
            UpdateBeam();
        }

        private void UpdateBeam()
        {
            // The trajectory wins over "end"; with neither, Position stays as the constructor set
            // it.
            if (ShellTrajectory != null)
            {
                Position = ShellTrajectory.GetAtServerTime();
            }
            else if (_end.HasValue)
            {
                Position = _end.Value;
            }

            if (_beam == null)
            {
                return;
            }
            Vector2 start = Position;
            // The shooter is looked up on every update, so the beam's near end follows the ship.
            // If the ship is gone, start equals Position and the beam has zero length.
            ShipBase shooter = BattleInstance.Instance != null ? BattleInstance.Instance.shipManager.GetShip(ShooterShipId, false) : null;
            if (shooter != null)
            {
                start = shooter.Position;
            }
            _beam.UpdateView(start, Position);
        }

        public override void Destroy(bool explode)
        {
            // The explode flag is ignored: a beam shows no explosion and is only returned to the
            // pool, at most once.
            if (_beam != null)
            {
                Pool.Instance.Push(_beam);
                _beam = null;
            }
        }
    }
}
