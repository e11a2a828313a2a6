/*
 * A nuke's blast wave: after the delay (ms) it grows from the epicenter at speed units per
 * millisecond until it reaches its radius, then returns to the pool. The value is the blast's
 * damage, kept for the view.
 */
using UnityEngine;

namespace Battle
{
    public class Nuke : PoolItemByName
    {
        // The radius the unscaled view shows.
        [SerializeField]
        private float _defaultRadius = 1f;

        private float _radius;
        private float _speed;
        private float _elapsedMs;
        private float _delayMs;
        private bool _running;

        public int Value { get; private set; }

        public void Init(Vector2 epicenter, int radius, float speed, int value, int delay)
        {
            transform.position = epicenter;
            _radius = radius;
            _speed = speed;
            Value = value;
            _delayMs = delay;
            _elapsedMs = 0f;
            _running = true;
            SetShownRadius(0f);
        }

        private void SetShownRadius(float radius)
        {
            transform.localScale = Vector3.one * (radius / Mathf.Max(_defaultRadius, 0.0001f));
        }

        protected virtual void Update()
        {
            if (!_running)
            {
                return;
            }

            _elapsedMs += Time.deltaTime * 1000f * Assets.Scripts.AstroLords.Config.AppGlobalVariables.TimeScale;
            float growingMs = _elapsedMs - _delayMs;
            if (growingMs < 0f)
            {
                return;
            }

            float shown = _speed > 0f ? Mathf.Min(_radius, _speed * growingMs) : _radius;
            SetShownRadius(shown);
            if (shown >= _radius)
            {
                _running = false;
                Pool.Instance.Push(this);
            }
        }
    }
}
