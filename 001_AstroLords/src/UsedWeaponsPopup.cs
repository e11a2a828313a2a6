/*
 * Shows the weapons that were spent or taken from a player in a battle. On mobile UI, the
 * container is handed to EntityContainerView. Otherwise a popup is opened and filled with one
 * ShopSlotView per weapon type. Close dismisses the popup through PopUpController.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Shop;
using AstroLords.Domain;

public class UsedWeaponsPopup : MonoBehaviour 
{
    [SerializeField] private UILabel _title;

	[SerializeField] private GameObject _table;

	[SerializeField] private GameObject _weaponItemPrefab;
	
	[SerializeField] private UIDraggablePanel _dragPanel;

	public static void Show(WeaponContainer weapons, bool isSpentWeapons)
    {
        if (AppGlobalVariables.MobileUI)
        {
            EntityContainerView.ShowWeapons(new EntityContainer(weapons.Weapons));
        }
        else
        {
            var popup = PopUpController.Instance.showPopUp("Battle/UsedWeaponsPopup").GetComponent<UsedWeaponsPopup>();
            popup.Init(weapons, isSpentWeapons);   
        }
	}

	private void Init(WeaponContainer container, bool isSpentWeapons)
    {
        if (isSpentWeapons)
            _title.text = AstroLordsLocalization.getValue("USED_WEAPONS_TITLE");
        else
            _title.text = AstroLordsLocalization.getValue("ROBBED_WEAPONS_TITLE");
		_dragPanel.ResetPosition();

		// Old rows are deactivated so they stop showing at once, because Destroy only takes effect
		// at the end of the frame.
		foreach (Transform child in _table.transform)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
        
		foreach (EntityType weapon in container.Weapons.Keys)
        {
			var obj = NGUITools.AddChild(_table, _weaponItemPrefab, false);
						
			var view = obj.GetComponent<ShopSlotView>();
            int weaponAmmoRemain = 0;
            // UsedAmmo is null for containers built from an EntityContainer, and Move never reads
            // it; in both cases the remaining ammo stays 0.
            if (weapon != EntityType.Move && container.UsedAmmo != null)
                weaponAmmoRemain = container.UsedAmmo[weapon]; 
            view.Init(new ShopCountableLot(weapon, container.Weapons[weapon], weaponAmmoRemain, false), false, null, (lot) => {
				ShopItemInfoPopup.ShowInfoPopup(lot);
			});
		}

		// Asks NGUI's table to lay out its rows again after they change.
		_table.GetComponent<UITable>().repositionNow = true;
	}
	
	public void Close()
    {
		PopUpController.Instance.closePopup();
	}
}
