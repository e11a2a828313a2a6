/*
 * One ammunition cell in a storage block. It shows the stored quantity, a colored bubble picked by
 * the weapon's sector from its config, and the shell icon on top. A click opens the sell popup
 * with a BaseWeaponSellSlotInfo for this weapon's type and quantity.
 */
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class StorageWeaponSlot : UIBuilder
{

    private readonly Vector3 _bubleScale = new Vector3(60f, 60f, 1f);
    private readonly Vector3 _bublePosition = new Vector3(0f, 10f, 0f);

    private readonly Vector3 _weaponIconScale = new Vector3(60f, 60f, 1f);
    private readonly Vector3 _weaponIconPosition = new Vector3(1f, 10f, 0f);

    public UILabel Count;

    private ShopWeaponInfo _shopLotInfo;

    public StorageWeaponSlot()
    {
        
    }
    

    public void Build(ShopWeaponInfo shopLotInfo)
    {
        _shopLotInfo = shopLotInfo;
        // A null info leaves the cell empty. OnClick reads _shopLotInfo.Weapon, so a click needs
        // Build to have received a non-null info.
        if (_shopLotInfo == null)
        {
            return;
        }

        Count.text = shopLotInfo.Weapon.quantity.ToString();
        // The bubble is drawn at depth 6 and the icon at depth 7, so the icon stays on top.
        NGUIToolsHelper.AddUISlicedSprite(HangarConstants.kQuarterColors[WeaponConfig.Instance.GetConfig(_shopLotInfo.Weapon.type).sector], _bubleScale, _bublePosition, gameObject, 6);

        var weaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, gameObject, 7);
        weaponIcon.spriteName = AtlasManager.GetShellIcon(_shopLotInfo.Weapon.type);
    }

    void OnClick()
    {
        BaseWeaponSellSlotInfo info = new BaseWeaponSellSlotInfo(_shopLotInfo.Weapon.type, _shopLotInfo.Weapon.quantity);

        AppFacade.PopUpController.showPopUpWithData("PopupSell", info);
    }
}
