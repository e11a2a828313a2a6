/*
 * A path that stays where its object is: the first shown position it is asked to follow becomes
 * its position, or Position when it is set beforehand. It is finished once it has a position.
 */
using UnityEngine;

namespace Battle.TrajectoryMath
{
    public class StaticTrajectory : Trajectory
    {
        private Vector2 _position;
        private bool _hasPosition;

        public StaticTrajectory()
        {
        }

        public Vector2 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                _hasPosition = true;
            }
        }

        public override bool SmoothPosNotEqualsRealPos
        {
            get { return false; }
        }

        public override Vector2 EndPosition
        {
            get { return _position; }
        }

        public override Vector2 GetAtServerTime()
        {
            return _position;
        }

        public override Vector2 GetDerivativeAtServerTime()
        {
            return Vector2.zero;
        }

        public override bool IsFinishedMoving()
        {
            return _hasPosition;
        }

        public override Vector3 UpdateShipPositionSmoothly(Vector3 shownPosition)
        {
            if (!_hasPosition)
            {
                Position = shownPosition;
            }
            return new Vector3(_position.x, _position.y, 0f);
        }
    }
}
