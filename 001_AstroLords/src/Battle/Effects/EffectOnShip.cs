/*
 * An effect carried by one ship. Start attaches the view CreateView gives (none by default) to
 * the ship and Stop returns it to the pool. Negative effects are the ones a dispel removes.
 */
using Battle.Effects.View;
using UnityEngine;

namespace Battle.Effects
{
    public abstract class EffectOnShip : Effect
    {
        private EffectOnShipView _view;

        protected EffectOnShip(ShipBase ship, EffectType effectType, long endTime) : base(effectType, endTime)
        {
            Ship = ship;
        }

        public ShipBase Ship { get; private set; }

        public virtual bool IsNegative
        {
            get { return false; }
        }

        public GameObject ViewGameObject
        {
            get { return _view != null ? _view.gameObject : null; }
        }

        protected static BattleResourceContainer Resources
        {
            get { return BattleResourceContainer.Instance; }
        }

        protected virtual EffectOnShipView CreateView()
        {
            return null;
        }

        public override void Start()
        {
            _view = Resources != null ? CreateView() : null;
            if (_view != null)
            {
                _view.Attach(Ship);
            }
        }

        public override void Stop()
        {
            if (_view != null)
            {
                _view.Detach();
                _view = null;
            }
        }
    }
}
