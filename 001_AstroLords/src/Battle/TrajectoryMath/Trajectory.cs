/*
 * A path in the battle plane, evaluated at the battle's server time. CreateTrajectory makes the
 * kind named by the data's "type" through Binding.init, anchored at the given creation server
 * time; it gives null for no data or a kind that has no class.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.TrajectoryMath
{
    public abstract class Trajectory : DomainObject
    {
        protected long CreationServerTime { get; private set; }

        public abstract bool SmoothPosNotEqualsRealPos { get; }

        public abstract Vector2 EndPosition { get; }

        public abstract Vector2 GetAtServerTime();

        public abstract Vector2 GetDerivativeAtServerTime();

        public abstract bool IsFinishedMoving();

        // Moves the shown position one step towards the path and gives the new shown position.
        public abstract Vector3 UpdateShipPositionSmoothly(Vector3 shownPosition);

        public static Trajectory CreateTrajectory(CommandData data, long creationServerTime, IDictionary<int, SplineTrajectory> splines)
        {
            if (data == null)
            {
                return null;
            }

            Trajectory trajectory;
            TrajectoryType type = (TrajectoryType)data.GetInt("type");
            switch (type)
            {
                case TrajectoryType.Asteroid:
                    trajectory = Binding.init<AsteroidTrajectory>(data, splines);
                    break;
                case TrajectoryType.Ballistic:
                    trajectory = Binding.init<BallisticTrajectory>(data);
                    break;
                case TrajectoryType.Linear:
                    trajectory = Binding.init<LinearTrajectory>(data);
                    break;
                case TrajectoryType.Static:
                    trajectory = Binding.init<StaticTrajectory>();
                    break;
                case TrajectoryType.Spline:
                    trajectory = Binding.init<SplineTrajectory>(data, creationServerTime);
                    break;
                default:
                    Debug.LogWarning("No trajectory class for type " + type);
                    return null;
            }

            trajectory.CreationServerTime = creationServerTime;
            return trajectory;
        }
    }
}
