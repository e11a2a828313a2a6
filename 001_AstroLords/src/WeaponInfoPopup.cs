/*
 * Opens the hangar weapon-info popup and fills it with a weapon's views and a description computed
 * for a given base, lord and player. The static Show methods open the popup through
 * PopUpController, then call Init on the new instance. The overload without buffs sends only shell
 * types here and passes the rest to the shop item info popup.
 */
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Shop;
using System.Collections.Generic;
using UnityEngine;

public class WeaponInfoPopup : MonoBehaviour
{
	[SerializeField]
	private AstroLords.Buildings.View.ProductInfoView _weaponInfo;

	[SerializeField]
	private UILabel _description;

	[SerializeField]
	private GameObject _countParent;

	[SerializeField]
	private StorageSlotView _weaponView;

	/// <summary>
	/// Opens the popup prefab and initializes it straight away, so Init always runs on the instance
	/// just shown.
	/// </summary>
	public static void Show(EntityType shell, int quantity, long baseId, long lordId, bool isStarbase, long playerId, List<Buff> customBuffs)
	{
		PopUpController.Instance.showPopUp("Hangar/WeaponInfoPopup").GetComponent<WeaponInfoPopup>().Init(shell, quantity, baseId, lordId, isStarbase, playerId, customBuffs);
	}

	public static void Show(EntityType shell, int quantity, long baseId, long lordId, bool isStarbase, long playerId)
	{
		// Only the Shell category uses this popup. For any other type a non-selling
		// ShopCountableLot goes to ShopItemInfoPopup.
		if (Entity.EntityTypeToCategory(shell) == EntityCategory.Shell)
		{
			Show(shell, quantity, baseId, lordId, isStarbase, playerId, null);
		}
		else
		{
			ShopItemInfoPopup.ShowEnumerableInfo(new ShopCountableLot(shell, quantity, false));
		}
	}

	public void Init(EntityType shell, int quantity, long baseId, long lordId, bool isStarbase, long playerId, List<Buff> customBuffs)
	{
		if (_countParent != null)
		{
			// The count area is shown only for a positive quantity, so zero or a negative value
			// hides it.
			_countParent.SetActive(quantity > 0);
		}
		if (_weaponInfo != null)
		{
			_weaponInfo.Init(shell, quantity);
		}
		if (_weaponView != null)
		{
			_weaponView.Init(new ShopCountableLot(shell, quantity, false), false, null, null);
		}
		// _description is used without a null check, so the prefab must assign it. Passing
		// customBuffs as null is allowed by the overload that calls Init.
		_description.text = WeaponVisualizationConfig.GetWeaponDescription(shell, baseId, lordId, isStarbase, playerId, customBuffs);
	}

	public void Close()
	{
		// Closing goes through PopUpController rather than destroying this object directly.
		PopUpController.Instance.closePopup();
	}
}
