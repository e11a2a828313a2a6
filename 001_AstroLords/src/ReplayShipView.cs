/*
 * Shows a replay ship icon: a starbase uses its building picture for its level. The destroyed
 * marker needs spoilers on and at least one death.
 */
using UnityEngine;

public class ReplayShipView : MonoBehaviour
{
    [SerializeField]
    private UISprite _ico;
    [SerializeField]
    private GameObject _destroyedParent;

    public void Show(RepeatInfo.Ship ship, bool spoilersOn)
    {
        _destroyedParent.SetActive(spoilersOn && ship.DeathCount > 0);
        if (ShipBase.IsStarbase(ship.ShipType))
        {
            _ico.spriteName = AtlasManager.GetBuildingPictureName(EntityType.Starbase, ship.Level);
        }
        else
        {
            _ico.spriteName = AtlasManager.GetShipIcon(ship.ShipType);
        }
    }
}
