/*
 * A closed Catmull-Rom loop through control points, run once per travel duration and repeated:
 * {"id": n, "duration": ms, "points": [{x, y}, ...]}. The loop is timed from the creation server
 * time given to the constructor, so every client sees the same point at the same server time.
 * Asteroids ride these loops (see AsteroidTrajectory); the id keys them in the battle's table.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.TrajectoryMath
{
    public class SplineTrajectory : Trajectory
    {
        private readonly int _id;
        private readonly int _travelDuration;
        private readonly Vector2[] _controlPoints;
        private readonly long _startServerTime;
        private bool _smoothDiffers;

        public SplineTrajectory(int travelDuration, Vector2[] controlPoints, long creationServerTime, int id = -1)
        {
            _id = id;
            _travelDuration = travelDuration;
            _controlPoints = controlPoints ?? new Vector2[0];
            _startServerTime = creationServerTime;
        }

        public SplineTrajectory(CommandData data, long creationServerTime)
            : this(data.GetInt("duration", 0), ReadPoints(data.GetArray("points", null)), creationServerTime, data.GetInt("id", -1))
        {
        }

        private static Vector2[] ReadPoints(ArrayList pointsData)
        {
            List<Vector2> points = new List<Vector2>();
            if (pointsData != null)
            {
                foreach (CommandData point in pointsData)
                {
                    points.Add(new Vector2(point.GetFloat("x"), point.GetFloat("y")));
                }
            }
            return points.ToArray();
        }

        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// The point of the loop at the given server time.
        /// </summary>
        public Vector2 GetAt(long serverTime)
        {
            if (_controlPoints.Length == 0)
            {
                return Vector2.zero;
            }
            if (_controlPoints.Length == 1 || _travelDuration <= 0)
            {
                return _controlPoints[0];
            }

            int segments = _controlPoints.Length - 1;
            long time = (serverTime - _startServerTime) % _travelDuration;
            if (time < 0)
            {
                time += _travelDuration;
            }
            float segmentDuration = (float)_travelDuration / segments;
            int i = Mathf.Min((int)(time / segmentDuration), segments - 1);
            float t = (time - segmentDuration * i) / segmentDuration;
            return CatmullRom(t, ClampPoint(i - 1), ClampPoint(i), ClampPoint(i + 1), ClampPoint(i + 2));
        }

        private Vector2 ClampPoint(int index)
        {
            return _controlPoints[Mathf.Clamp(index, 0, _controlPoints.Length - 1)];
        }

        // t = 0 gives p2 and t = 1 gives p3, so the curve passes through every control point.
        private static Vector2 CatmullRom(float t, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            float tt = t * t;
            float ttt = tt * t;
            float q1 = 0.5f * (-ttt + 2f * tt - t);
            float q2 = 0.5f * (3f * ttt - 5f * tt + 2f);
            float q3 = 0.5f * (-3f * ttt + 4f * tt + t);
            float q4 = 0.5f * (ttt - tt);
            return p1 * q1 + p2 * q2 + p3 * q3 + p4 * q4;
        }

        private long Now
        {
            get { return Assets.Scripts.AstroLords.Config.AppGlobalVariables.SmoothServerTick; }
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
            return GetAt(Now);
        }

        public override Vector2 GetDerivativeAtServerTime()
        {
            // Units per second, from the chord over one frame-sized step.
            const long stepMs = 20;
            long now = Now;
            return (GetAt(now + stepMs) - GetAt(now)) * (1000f / stepMs);
        }

        public override bool IsFinishedMoving()
        {
            return false;
        }

        public override Vector3 UpdateShipPositionSmoothly(Vector3 shownPosition)
        {
            return TrajectorySmoothing.Step(shownPosition, GetAtServerTime(), out _smoothDiffers);
        }
    }
}
