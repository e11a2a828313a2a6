/*
 * An effect look sized to the ship's shown shield rather than to its model: it follows the ship
 * without being scaled by it, at _sizeToShipRadius times the ship's radius on the server.
 */
using UnityEngine;

namespace Battle.Effects.View
{
    public class ScaledEffectOnShipView : EffectOnShipView
    {
        [SerializeField]
        private float _sizeToShipRadius = 2f;

        public override void Attach(ShipBase ship)
        {
            base.Attach(ship);
            transform.parent = null;
            UpdatePlacement();
        }

        private void UpdatePlacement()
        {
            transform.position = Ship.transform.position;
            transform.localScale = Vector3.one * (Ship.View.ShipSizeOnServer * _sizeToShipRadius);
        }

        private void LateUpdate()
        {
            if (Ship != null)
            {
                UpdatePlacement();
            }
        }
    }
}
