/*
 * Shows a ship weapon's icon at a fixed 54x54 scale together with its quantity, reading both
 * through a ShipSlot wrapper, and moves the slot to the color circle's local position.
 */
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public class ShipWeaponSlot : MonoBehaviour
{
    public GameObject _objColorCircle;
    [SerializeField]
    private UISprite _weaponIcon;

    [SerializeField]
    private UILabel _lblWeaponCount;

    private Vector3 slotIconScale = new Vector3(54 , 54, 0);

    public void Build(ShipWeaponInfo data)
    {

        ShipSlot weapon = new ShipSlot(data);
        _weaponIcon.spriteName = weapon.icon;
        _weaponIcon.transform.localScale = slotIconScale;
        _lblWeaponCount.text = weapon.quantity.ToString();
        this.gameObject.transform.localPosition = _objColorCircle.transform.localPosition;
    }
}
