/*
 * Builds one category block of the ammunition storage: one slot per weapon that has stock, laid
 * out three to a row, plus a count label and a titled header. NeedToDelete tells the caller that
 * the block ended up with nothing to show.
 */
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using System.Collections.Generic;
using UnityEngine;



public class StorageWeapon : UIBuilder
{
    private const float XOffset = -168;
    private const float YOffset = -90;
    private const float ZOffset = -0.1f;
    private const float SlotWidth = 150f;
    private const float SlotHeight = 150f;

    private readonly Vector3 titleIconScale = new Vector3(22f, 22f, 1f);
    private readonly Vector3 titleIconPosition = new Vector3(-220f, 0f, 0f);

    public UIBuilder WeaponSlot;
    public UILabel Name;
    public UILabel Count;

    /// <summary>
    /// Reset at the start of Build. It is set to true when no weapon passes the filters, or when
    /// the list holds nothing but a single bazooka.
    /// </summary>
    public bool NeedToDelete = false;


    public void Build(List<ShopWeaponInfo> weapons, WeaponCategory waponCategory, bool unique)
    {
        NeedToDelete = false;

        int xPos = 0;
        int yPos = 0;
        int weaponCount = 0;
        for (int i = 0; i < weapons.Count; i++)
        {
            // Empty stacks and bazookas are neither counted nor shown.
            if (weapons[i].Weapon.quantity < 1)
                continue;

            if (weapons[i].Weapon.type == EntityType.Bazooka)
                continue;

            weaponCount++;
            ShopWeaponInfo weapon = weapons[i];

            if (weapon.Weapon.quantity == 0)
            {
                continue;
            }

            // Slots step 150 units across and down from (-168, -90). For example, the fourth shown
            // weapon has xPos 0 and yPos 1 and lands at (-168, -240, -0.1). Each slot gets this
            // block's draggable panel, so dragging a slot scrolls the list.
            var weaponSlot = AddChild(WeaponSlot, new Vector3(SlotWidth * xPos + XOffset, -(SlotWidth * yPos) + YOffset, ZOffset)).GetComponent<StorageWeaponSlot>();
            weaponSlot.SetDraggablePanel(ParentUIDraggablePanel);
            weaponSlot.Build(weapon);

            if (++xPos >= 3)
            {
                xPos = 0;
                yPos++;
            }
        }

        if (weaponCount == 0)
        {
            NeedToDelete = true;
            return;
        }

        // Counts only the weapons actually shown, e.g. "(4)".
        Count.text = "(" + weaponCount.ToString() + ")";

        string title = string.Empty;
        string bkgIcon = string.Empty;
        if (unique)
        {
            title = AstroLordsLocalization.getValue("SHOP_UNIC_PATRONS_TITLE");
            bkgIcon = "title_purple";
        }
        else
        {
            bkgIcon = "seporation_icon";
            title = AstroLordsLocalization.GetWeaponCategoryName(waponCategory);
        }
        NGUIToolsHelper.AddUISlicedSprite(bkgIcon, titleIconScale, titleIconPosition, gameObject);
        Name.text = title;


        if (weapons.Count == 1 && weapons[0].Weapon.type == EntityType.Bazooka)
        {
            NeedToDelete = true;
        }
    }
}
