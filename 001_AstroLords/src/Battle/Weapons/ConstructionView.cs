/*
 * Base for pooled battle constructions: it holds an id, places and orients the object, marks it
 * destroyed when it is pushed back to the pool, and forwards per-tick updates to an overridable
 * hook.
 */
using UnityEngine;

namespace Battle.Weapons
{
    public class ConstructionView : PoolItemByName, IUpdatable
    {
        /// <summary>
        /// The explicit interface call forwards the battle time to UpdateConstruction, which
        /// subclasses override.
        /// </summary>
        void IUpdatable.Update(long battleTime)
        {
            UpdateConstruction(battleTime);
        }

        /// <summary>
        /// Shared by every construction type, so ids made on the client never repeat within a run.
        /// </summary>
        private static long _lastIdOnClient;

        public long Id { get; private set; }
        public bool IsDestroyed { get; protected set; }


        protected virtual void Init(long id, Vector3 pos, Vector3 dir)
        {
            Id = id;
            transform.position = pos;
            // Turns the object toward pos + dir with world forward as its up vector.
            transform.LookAt(pos + dir, Vector3.forward);
            IsDestroyed = false;
        }

        public virtual void Destroy()
        {
            IsDestroyed = true;
            Pool.Instance.Push(this);
        }

        protected virtual void UpdateConstruction(long battleTime)
        {
        }

        /// <summary>
        /// Decrements first, so the first call returns -1, the next -2, keeping client-made ids
        /// below zero.
        /// </summary>
        public static long GetNextIdOnClient()
        {
            _lastIdOnClient--;
            return _lastIdOnClient;
        }
    }
}
