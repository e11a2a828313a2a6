/*
 * Shared steps of the trajectories: the elapsed battle time since a path began, and the smooth
 * pull of a shown position towards the position its path gives now.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace Battle.TrajectoryMath
{
    internal static class TrajectorySmoothing
    {
        // Closer than this the shown position is snapped onto the path.
        private const float SnapDistance = 0.5f;
        // Share of the remaining gap closed per second of frame time.
        private const float CatchUpRate = 8f;

        /// <summary>
        /// Milliseconds of smoothed server time since startServerTime, never negative.
        /// </summary>
        public static long ElapsedMs(long startServerTime)
        {
            return System.Math.Max(0L, AppGlobalVariables.SmoothServerTick - startServerTime);
        }

        /// <summary>
        /// Moves shown towards target; differs tells whether a gap is left after the step.
        /// </summary>
        public static Vector3 Step(Vector3 shown, Vector2 target, out bool differs)
        {
            Vector2 current = shown;
            Vector2 gap = target - current;
            if (gap.magnitude <= SnapDistance)
            {
                differs = false;
                return new Vector3(target.x, target.y, 0f);
            }

            float share = Mathf.Clamp01(Time.deltaTime * CatchUpRate);
            Vector2 next = current + gap * share;
            differs = (target - next).magnitude > SnapDistance;
            if (!differs)
            {
                next = target;
            }
            return new Vector3(next.x, next.y, 0f);
        }

        public static Vector2 DirectionFromAngle(int angleDegrees)
        {
            float rad = angleDegrees * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        }
    }
}
