/*
 * Flight under constant acceleration: {"start": {x, y}, "velocity": {x, y} in units per second,
 * "acceleration": {x, y} in units per second squared (optional; the battle's gravity otherwise)}.
 * Time runs from the creation server time and the flight does not end by itself. A shot fired
 * with power p at an angle leaves at p * powerMultiply units per second.
 */
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

namespace Battle.TrajectoryMath
{
    public class BallisticTrajectory : Trajectory
    {
        private readonly Vector2 _start;
        private readonly Vector2 _velocity;
        private readonly Vector2 _acceleration;
        private bool _smoothDiffers;

        public BallisticTrajectory(CommandData data)
        {
            _start = data.ContainsKey("start") ? data.GetVector2("start") : Vector2.zero;
            _velocity = data.ContainsKey("velocity") ? data.GetVector2("velocity") : Vector2.zero;
            _acceleration = data.ContainsKey("acceleration") ? data.GetVector2("acceleration") : BattleConfig.Instance.Gravity;
        }

        private float ElapsedSeconds
        {
            get { return TrajectorySmoothing.ElapsedMs(CreationServerTime) * 0.001f; }
        }

        private static Vector2 GetAt(Vector2 start, Vector2 velocity, Vector2 acceleration, float seconds)
        {
            return start + velocity * seconds + acceleration * (0.5f * seconds * seconds);
        }

        public override bool SmoothPosNotEqualsRealPos
        {
            get { return _smoothDiffers; }
        }

        public override Vector2 EndPosition
        {
            get { return GetAtServerTime(); }
        }

        public override Vector2 GetAtServerTime()
        {
            return GetAt(_start, _velocity, _acceleration, ElapsedSeconds);
        }

        public override Vector2 GetDerivativeAtServerTime()
        {
            return _velocity + _acceleration * ElapsedSeconds;
        }

        public override bool IsFinishedMoving()
        {
            return false;
        }

        public override Vector3 UpdateShipPositionSmoothly(Vector3 shownPosition)
        {
            return TrajectorySmoothing.Step(shownPosition, GetAtServerTime(), out _smoothDiffers);
        }

        private static float SpeedPerPower(Weapon weapon)
        {
            WeaponBattleConfig config = weapon.Config;
            return config != null && config.PowerMultiply > 0f ? config.PowerMultiply : 1f;
        }

        /// <summary>
        /// Fills positions with the points a shot reaches after each of elapsedTimes (ms).
        /// </summary>
        public static void GetPositions(long[] elapsedTimes, Vector2 shootPosition, int angle, int power, Weapon weapon, Vector2[] positions)
        {
            Vector2 velocity = TrajectorySmoothing.DirectionFromAngle(angle) * (power * SpeedPerPower(weapon));
            Vector2 gravity = BattleConfig.Instance.Gravity;
            for (int i = 0; i < elapsedTimes.Length && i < positions.Length; i++)
            {
                positions[i] = GetAt(shootPosition, velocity, gravity, elapsedTimes[i] * 0.001f);
            }
        }

        /// <summary>
        /// The angle (degrees, 0-359) and the least power whose flight passes through target, given
        /// relative to the shooter. Power may exceed maxPower when the point is out of reach; the
        /// angle is then still the best one for that point.
        /// </summary>
        public static void GetAnglePowerThroughPoint(Vector2 target, Weapon weapon, int maxPower, out int angle, out int power)
        {
            Vector2 gravity = BattleConfig.Instance.Gravity;
            float g = gravity.magnitude;
            float speed;
            Vector2 direction;

            if (g < 0.0001f)
            {
                // Without gravity the flight is straight; the farthest point is reached at full power.
                direction = target.sqrMagnitude > 0f ? target.normalized : Vector2.right;
                speed = maxPower * SpeedPerPower(weapon);
            }
            else
            {
                // Works in a frame where gravity points down (-y): x along "right", y along "up".
                Vector2 up = -gravity / g;
                Vector2 right = new Vector2(up.y, -up.x);
                float x = Vector2.Dot(target, right);
                float y = Vector2.Dot(target, up);
                float distance = Mathf.Sqrt(x * x + y * y);

                // Least launch speed that reaches the point, and the angle that goes with it.
                float speedSqr = g * (y + distance);
                speed = Mathf.Sqrt(Mathf.Max(0f, speedSqr));
                float theta = Mathf.Abs(x) < 0.0001f ? (y >= 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f) : Mathf.Atan2(speedSqr, g * x);
                Vector2 local = new Vector2(Mathf.Cos(theta), Mathf.Sin(theta));
                direction = right * local.x + up * local.y;
            }

            float degrees = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            angle = Mathf.RoundToInt(degrees);
            if (angle < 0)
            {
                angle += 360;
            }
            power = Mathf.CeilToInt(speed / SpeedPerPower(weapon));
        }
    }
}
