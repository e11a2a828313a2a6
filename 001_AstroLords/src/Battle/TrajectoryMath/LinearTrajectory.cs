/*
 * Straight flight at constant velocity from a start point: {"start": {x, y}, "velocity": {x, y}
 * in units per second, "duration": ms (optional; without it the flight does not end)}. Time runs
 * from the creation server time. GetPositions gives the preview of a straight shot: a weapon's
 * configured velocity is in units per millisecond and the shot flies powerMultiply * power ms.
 */
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

namespace Battle.TrajectoryMath
{
    public class LinearTrajectory : Trajectory
    {
        private readonly Vector2 _start;
        private readonly Vector2 _velocity;
        private readonly long _duration = -1;
        private bool _smoothDiffers;

        public LinearTrajectory(CommandData data)
        {
            _start = data.ContainsKey("start") ? data.GetVector2("start") : Vector2.zero;
            _velocity = data.ContainsKey("velocity") ? data.GetVector2("velocity") : Vector2.zero;
            if (data.ContainsKey("duration"))
            {
                _duration = data.GetLong("duration");
            }
        }

        private long ElapsedMs
        {
            get
            {
                long elapsed = TrajectorySmoothing.ElapsedMs(CreationServerTime);
                return _duration >= 0 ? System.Math.Min(elapsed, _duration) : elapsed;
            }
        }

        private Vector2 GetAt(long elapsedMs)
        {
            return _start + _velocity * (elapsedMs * 0.001f);
        }

        public override bool SmoothPosNotEqualsRealPos
        {
            get { return _smoothDiffers; }
        }

        public override Vector2 EndPosition
        {
            get { return _duration >= 0 ? GetAt(_duration) : GetAtServerTime(); }
        }

        public override Vector2 GetAtServerTime()
        {
            return GetAt(ElapsedMs);
        }

        public override Vector2 GetDerivativeAtServerTime()
        {
            return _velocity;
        }

        public override bool IsFinishedMoving()
        {
            return _duration >= 0 && TrajectorySmoothing.ElapsedMs(CreationServerTime) >= _duration;
        }

        public override Vector3 UpdateShipPositionSmoothly(Vector3 shownPosition)
        {
            return TrajectorySmoothing.Step(shownPosition, GetAtServerTime(), out _smoothDiffers);
        }

        /// <summary>
        /// Fills positions with the points a straight shot reaches after each of elapsedTimes (ms).
        /// </summary>
        public static void GetPositions(long[] elapsedTimes, Vector2 shootPosition, int angle, int power, Weapon weapon, Vector2[] positions)
        {
            WeaponBattleConfig config = weapon.Config;
            Vector2 direction = TrajectorySmoothing.DirectionFromAngle(angle);
            float speedPerMs = config != null && config.Velocity > 0f ? config.Velocity : 0f;
            long flightMs = config != null && config.PowerMultiply > 0f ? (long)(config.PowerMultiply * power) : long.MaxValue;

            for (int i = 0; i < elapsedTimes.Length && i < positions.Length; i++)
            {
                long t = System.Math.Min(elapsedTimes[i], flightMs);
                positions[i] = shootPosition + direction * (speedPerMs * t);
            }
        }
    }
}
