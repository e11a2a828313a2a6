/*
 * The look of an effect that holds a ship in place (disability, bog). While shown it keeps a
 * world rotation of its own instead of turning with the ship.
 */
using UnityEngine;

namespace Battle.Effects.View
{
    public class DisabilityView : EffectOnShipView
    {
        private Quaternion _worldRotation;

        public override void Attach(ShipBase ship)
        {
            base.Attach(ship);
            _worldRotation = Quaternion.identity;
            transform.rotation = _worldRotation;
        }

        private void LateUpdate()
        {
            if (Ship != null)
            {
                transform.rotation = _worldRotation;
            }
        }
    }
}
