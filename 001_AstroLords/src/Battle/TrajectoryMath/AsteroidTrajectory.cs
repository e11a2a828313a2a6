/*
 * An asteroid's ride on one of the battle's spline loops: {"splineId": n, "shift": ms}. The
 * asteroid is shift milliseconds ahead of the loop's own timing. Without a known spline it
 * stays at {"position": {x, y}} (the origin when that is missing too).
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.TrajectoryMath
{
    public class AsteroidTrajectory : Trajectory
    {
        private readonly SplineTrajectory _spline;
        private readonly long _shift;
        private readonly Vector2 _position;
        /// <summary>
        /// Set by the last smoothing step: whether a gap to the path was left after it.
        /// </summary>
        private bool _smoothDiffers;

        public AsteroidTrajectory(CommandData data, IDictionary<int, SplineTrajectory> splines)
        {
            int splineId = data.GetInt("splineId", -1);
            _shift = data.GetLong("shift", 0L);
            // This position is used only when no spline is found.
            _position = data.ContainsKey("position") ? data.GetVector2("position") : Vector2.zero;
            // A missing or unknown splineId leaves _spline null, and the asteroid then stays at
            // _position.
            if (splines != null && splines.ContainsKey(splineId))
            {
                _spline = splines[splineId];
            }
            else
            {
                Debug.LogWarning("Asteroid spline not found: " + splineId);
            }
        }

        private long Now
        {
            // The loop is read shift ms later than now. For example, SmoothServerTick 10000 with
            // shift 250 samples the spline at 10250.
            get { return Assets.Scripts.AstroLords.Config.AppGlobalVariables.SmoothServerTick + _shift; }
        }

        public override bool SmoothPosNotEqualsRealPos
        {
            get { return _smoothDiffers; }
        }

        public override Vector2 EndPosition
        {
            // A looping spline has no end point, so the current point serves as the end.
            get { return GetAtServerTime(); }
        }

        public override Vector2 GetAtServerTime()
        {
            return _spline != null ? _spline.GetAt(Now) : _position;
        }

        public override Vector2 GetDerivativeAtServerTime()
        {
            if (_spline == null)
            {
                return Vector2.zero;
            }
            const long stepMs = 20;
            long now = Now;
            // The chord over 20 ms is scaled to units per second. A move of 0.1 units gives 0.1 *
            // 50 = 5 units per second.
            return (_spline.GetAt(now + stepMs) - _spline.GetAt(now)) * (1000f / stepMs);
        }

        public override bool IsFinishedMoving()
        {
            // An asteroid riding a spline never finishes; without a spline it counts as finished
            // at once.
            return _spline == null;
        }

        public override Vector3 UpdateShipPositionSmoothly(Vector3 shownPosition)
        {
            return TrajectorySmoothing.Step(shownPosition, GetAtServerTime(), out _smoothDiffers);
        }
    }
}
