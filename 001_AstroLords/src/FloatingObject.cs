/*
 * Makes an object drift on a closed random loop around where it started. Awake scatters random
 * control points within _diameter of the start position and repeats the first point to close the
 * loop. It then builds a Catmull-Rom spline timed to _travelDuration seconds. Update samples the
 * spline with the system millisecond tick count, so the motion repeats and does not depend on
 * frame rate.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class FloatingObject : MonoBehaviour
{
    [SerializeField] private float _diameter = 0.5f;
    [SerializeField] private int _controlPointsCount = 5;
    [SerializeField] private float _travelDuration = 10f;

    private Transform _transform;
    private Spline _spline;

    private void Awake()
    {
        _transform = transform;
        var controlps = new List<Vector3>(_controlPointsCount);

        // Adds count minus one random points, then a copy of the first; the count must be at least
        // 2 so that controlps[0] exists.
        for (var i = 0; i < _controlPointsCount - 1; i++)
        {
            controlps.Add(Random.insideUnitSphere * _diameter + _transform.position);
        }
        controlps.Add(controlps[0]);
        // Seconds become milliseconds to match TickCount.
        _spline = new Spline(Mathf.RoundToInt(_travelDuration * 1000f), controlps);
    }

    private void Update()
    {
        if (_transform == null)
        {
            Debug.LogError("_transform == null");
        }
        if (_spline == null)
        {
            Debug.LogError("_spline == null");
            return;
        }
        _transform.position = _spline.GetAt((uint)System.Environment.TickCount);
    }

    private class Spline
    {
        private int _travelDuration;
        private int _deltaT;
        private List<Vector3> _controlPoints = new List<Vector3>();

        public Spline(int travelDuration, IEnumerable<Vector3> controlPoints)
        {
            _travelDuration = travelDuration;
            _controlPoints.AddRange(controlPoints);
            // Time per segment: 10000 ms over 5 points gives 2500 ms for each of the 4 segments.
            _deltaT = _travelDuration / (_controlPoints.Count - 1);
        }

        public int travelDuration
        {
            get { return _travelDuration; }
        }

        public List<Vector3> points
        {
            get { return _controlPoints; }
        }

        public Vector3 GetAt(long time)
        {
            time = time % _travelDuration;
            // Finds the segment and the local t: at 6000 ms with 2500 ms segments, i is 2 and t is
            // 0.4, blending control points 1 to 4.
            int i = (int)(time / _deltaT);
            Vector3 p1 = ClampPoint(i - 1);
            Vector3 p2 = ClampPoint(i);
            Vector3 p3 = ClampPoint(i + 1);
            Vector3 p4 = ClampPoint(i + 2);
            var t = (double)(time - _deltaT * i) / _deltaT;
            return eq(t, p1, p2, p3, p4);
        }

        /// <summary>
        /// Catmull-Rom weights: t = 0 gives p2 and t = 1 gives p3, so the curve passes through
        /// every control point.
        /// </summary>
        private static Vector3 eq(double t, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            var tt = t * t;
            var ttt = tt * t;

            double q1 = 0.5 * (-ttt + 2 * tt - t);
            double q2 = 0.5 * (3 * ttt - 5 * tt + 2);
            double q3 = 0.5 * (-3 * ttt + 4 * tt + t);
            double q4 = 0.5 * (ttt - tt);

            return new Vector3((float)(p1.x * q1 + p2.x * q2 + p3.x * q3 + p4.x * q4),
                               (float)(p1.y * q1 + p2.y * q2 + p3.y * q3 + p4.y * q4),
                               (float)(p1.z * q1 + p2.z * q2 + p3.z * q3 + p4.z * q4));
        }

        private Vector3 ClampPoint(int p)
        {
            // Clamping makes the first and last segments reuse the end points; an empty list
            // yields zero.
            p = Mathf.Min(Mathf.Max(p, 0), _controlPoints.Count - 1);
            return p < 0 ? Vector3.zero : _controlPoints[p];
        }
    }
}
