/*
 * A pooled area effect on the battle plane (immobilizer field, bog): Show places it at a point with
 * a radius, and it returns itself to the pool at its end server time.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace Battle.Effects.View
{
    public class ZoneEffectView : PoolItemByName
    {
        // The radius the unscaled view covers.
        [SerializeField]
        private float _defaultRadius = 1f;

        private long _endTime;

        public void Show(Vector3 position, float radius, long endTime)
        {
            _endTime = endTime;
            transform.position = position;
            transform.localScale = Vector3.one * (radius / Mathf.Max(_defaultRadius, 0.0001f));
        }

        private void Update()
        {
            if (!IsInPool && AppGlobalVariables.ServerTick >= _endTime)
            {
                Pool.Instance.Push(this);
            }
        }
    }
}
