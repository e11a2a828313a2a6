/*
 * A laser that strikes at once (momental lasers, the death ray): {"end": {x, y}} is where the
 * beam stops, and {"duration": ms} how long it shows (500 ms without it). The beam goes from the
 * shooter's ship, or the shell's position, and the shell is not kept afterwards.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.Weapons
{
    public class LaserShell : Shell
    {
        private const long DefaultDuration = 500;
        private const float DefaultLength = 300f;

        private readonly Vector2? _end;
        private readonly long _duration;

        public LaserShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
            if (data.ContainsKey("end"))
            {
                _end = data.GetVector2("end");
            }
            _duration = data.GetLong("duration", DefaultDuration);
        }

        public override bool IsSingleUse
        {
            get { return true; }
        }

        public override void Init(int bulletsLeft, int shooterShipId)
        {
            base.Init(bulletsLeft, shooterShipId);
            if (Resources == null)
            {
                return;
            }

            Vector2 start = Position;
            ShipBase shooter = BattleInstance.Instance != null ? BattleInstance.Instance.shipManager.GetShip(shooterShipId, false) : null;
            if (shooter != null)
            {
                start = shooter.Position;
            }
            Vector2 end = _end.HasValue ? _end.Value : start + Direction * DefaultLength;
            UpdatePosition(end, end - start);

            LinedEffectView beam = ShellType == EntityType.DeathRay
                ? Resources.GetDeathRayGameObject()
                : Resources.GetMomentalLaserGameObject(ShellType);
            if (beam == null)
            {
                return;
            }
            beam.UpdateView(start, end);
            MonoBehaviourInstance.ExecuteAfterDelay(_duration * 0.001f, () => Pool.Instance.Push(beam));
        }
    }
}
