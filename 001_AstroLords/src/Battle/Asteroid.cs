/*
 * One asteroid built from server command data. Attributed fields are filled by the deserializer,
 * and the trajectory comes from the nested "trajectory" data plus the shared spline table. A
 * pooled visual object is picked by type, size and prize and parented under the given group. Each
 * Update places the object on its trajectory and spins it at a fixed random rate. Explode and
 * Destroy return the object to the pool.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle
{
    public class Asteroid
    {
        [CommandDeserializable("id")]
        public readonly int Id;

        [CommandDeserializable("asteroidType")]
        public readonly AsteroidType Type = AsteroidType.DIAMOND;


        [CommandDeserializable("asteroidSize")]
        public readonly int Size;

        private readonly TrajectoryMath.Trajectory _trajectory;

        private readonly PoolItem _poolItem;

        /// <summary>
        /// Bound for the per-axis spin rate. Transform.Rotate takes Euler degrees, so each axis
        /// turns between -20 and 19 degrees per second (the int Random.Range excludes the maximum).
        /// </summary>
        private const int ROTATION = 20;
        private readonly Vector3 _rotationVector;

       
        public Asteroid(CommandData data, IDictionary<int, TrajectoryMath.SplineTrajectory> splines, Transform group,
                        long creationServerTime)
        {
            _rotationVector = new Vector3(Random.Range(-ROTATION, ROTATION), Random.Range(-ROTATION, ROTATION), Random.Range(-ROTATION, ROTATION));//rotate vector for random rotation
            // Must run before the pool lookup below, which reads Type and Size.
            CommandDeserializer.Deserialize(this, data);

            _trajectory = TrajectoryMath.Trajectory.CreateTrajectory(data.GetCommandData("trajectory"), creationServerTime, splines);

            var asteroidPrize = EntityType.None;
            // Prize is optional and defaults to EntityType.None when the key is absent.
            if (data.ContainsKey("prizeType")) asteroidPrize = (EntityType) data.GetInt("prizeType");

            _poolItem = BattleResourceContainer.Instance.GetRandomAsteroidGameObject(Type, Size, asteroidPrize);

            _poolItem.transform.parent = group;
            // Uniform scale of twice Size, e.g. Size 3 gives local scale (6, 6, 6).
            _poolItem.transform.localScale = Vector3.one*Size*2;
        }

        public Vector3 Position
        {
            get { return _poolItem.transform.position; }
        }

        public void Update()
        {
            // Position is set absolutely from the trajectory each frame, not accumulated, so
            // missed frames do not cause drift.
            _poolItem.transform.position = _trajectory.GetAtServerTime();

            _poolItem.transform.Rotate(_rotationVector * Time.deltaTime);
        }

        public override string ToString()
        {
            return string.Format("Asteroid: id {0}, type {1}, size {2}", Id, Type, Size);
        }

        public void Explode()
        {
            Destroy();
            // SURPRISE asteroids get no explosion effect. The effect lookup may return null, so
            // its position is set only when it exists.
            if (Type != AsteroidType.SURPRISE)
            {
                var explosion = BattleResourceContainer.Instance.GetExplosionGameObject(EntityType.None);
                if (explosion != null) explosion.transform.position = Position;
            }
        }

        public void Destroy()
        {
            Pool.Instance.Push(_poolItem);
        }
    }
}
