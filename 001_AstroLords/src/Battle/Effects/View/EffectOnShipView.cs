/*
 * The pooled look of an effect on a ship. Attach puts it on the ship's transform, so it moves and
 * scales with the ship; Detach takes it off and returns it to the pool.
 */
using UnityEngine;

namespace Battle.Effects.View
{
    public class EffectOnShipView : PoolItemByName
    {
        protected ShipBase Ship { get; private set; }

        public virtual void Attach(ShipBase ship)
        {
            Ship = ship;
            transform.parent = ship.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public virtual void Detach()
        {
            Ship = null;
            if (!IsInPool)
            {
                Pool.Instance.Push(this);
            }
        }
    }
}
