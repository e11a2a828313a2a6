/*
 * Shows the shown base's starbase cannons next to a shell storage list, and lets the player load
 * or unload shells by pressing or by dragging between the two. On enable it subscribes to the
 * starbase model and opens the storage with its callbacks. Every model change, drop or refresh
 * goes through UpdateView. Presses and drops open a weapon transaction popup, or an info popup
 * when equipping is off. For a load, the target cannon is the eligible one nearest the mouse.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Shop;
using Battle.Weapons;
using UnityEngine;

public class StarbaseCannonsView : MonoBehaviour, IObserver
{
	[SerializeField]
	private StarBaseCannonItemUI _cannonPrefab;

	[SerializeField]
	private UIGrid _cannonsTable;

	[SerializeField]
	private StorageView _storage;

	[SerializeField]
	private DragDropContainer _cannonsDropTarget;

	[SerializeField]
	private DragDropContainer _storageDropTarget;

	private IReadonlyStarbaseModel _starbase;

	/// <summary>
	/// True only when the shown base's access level is full control. This gates load and unload
	/// popups and is passed to the cannon items and the storage.
	/// </summary>
	private bool _equippingEnabled;

	/// <summary>
	/// Views are reused and resized to CannonsCount, and their index matches the cannon index.
	/// GetCannonIndToLoad depends on this matching to find each cannon's screen position.
	/// </summary>
	private List<StarBaseCannonItemUI> _shownCannons = new List<StarBaseCannonItemUI>();

	private void OnEnable() 
	{
		_equippingEnabled = (BaseView2.ShownBase.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL);
		// The prefab is a hidden template used to create the cannon item views.
		_cannonPrefab.gameObject.SetActive(false);

		_starbase = BaseView2.ShownBase.Starbase;
		_starbase.AddObserver(this);

		this._storage.Show(null, null, false, false, WeaponCategory.NONE, ProductCategory.ALL_SHELLS, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id,
			null, _equippingEnabled, false, new System.Action<DragDropContainer, ShopLot>(OnItemFromStorageDropped), true,
			new System.Action<ShopLot>(OnItemFromStoragePressed), false);

		UpdateView();
	}

	private void OnDisable()
	{
		if (_starbase == null)
		{
			return;
		}
		_starbase.RemoveObserver(this);
		_starbase = null;
	}

	public void UpdateData(IObservable data)
	{
		UpdateView();
	}

	private void UpdateView()
	{
		// Grows or shrinks the pooled views to match CannonsCount before the loop below indexes
		// into them.
		AppUtils.AdjustViewsCount(_shownCannons, _cannonsTable.gameObject, _cannonPrefab, _starbase.CannonsCount, true, 0);
		for (int i = 0; i < _starbase.CannonsCount; i++)
		{
			_shownCannons[i].Init(_starbase.GetCannonByIndex(i), _equippingEnabled, OnItemFromStarbasePressed, OnItemFromStarbaseDropped);
		}
		_cannonsTable.RepositionAfterSmallDelay();

		this._storage.UpdateData(null);
	}

	/// <summary>
	/// A drop onto the storage target opens the unload popup. The view is refreshed after any drop,
	/// wherever it landed.
	/// </summary>
	private void OnItemFromStarbaseDropped(DragDropContainer targetContainer, IReadonlyStarbaseCannonModel draggedCannon) 
	{
		if (targetContainer == _storageDropTarget)
		{
			this.ShowUnloadPopup(draggedCannon);
		}
		this.UpdateView();
	}

	private void OnItemFromStarbasePressed(IReadonlyStarbaseCannonModel draggedCannon)
	{
		if (!_equippingEnabled)
		{
			InfoPopups.Show(draggedCannon.weaponType, false);
			return;
		}
		this.ShowUnloadPopup(draggedCannon);
	}

	/// <summary>
	/// The count is negative and equals the whole loaded quantity, so the popup starts out
	/// unloading everything. For example, quantity 40 gives -40.
	/// </summary>
	private void ShowUnloadPopup(IReadonlyStarbaseCannonModel draggedCannon)
	{
		int count = draggedCannon.quantity;
		ShipSlot weaponContainer = new ShipSlot(new ShipWeaponInfo(draggedCannon.weaponType, draggedCannon.index, draggedCannon.quantity), true);
		WeaponTransactionView.WeaponTransaction exchange = 
			new WeaponTransactionView.WeaponTransaction(draggedCannon.index, draggedCannon.weaponType, -count, weaponContainer, null);
		WeaponTransactionView.Show(exchange, null);
	}

	private void OnItemFromStorageDropped(DragDropContainer targetContainer, ShopLot draggedItem) 
	{
		if (targetContainer == _cannonsDropTarget)
		{
			this.ShowLoadPopup(draggedItem);
		}

		this.UpdateView();
	}

	private void OnItemFromStoragePressed(ShopLot draggedItem)
	{
		if (!_equippingEnabled)
		{
			InfoPopups.Show(draggedItem.Type);
			return;
		}
		this.ShowLoadPopup(draggedItem);
	}

	/// <summary>
	/// Fails with an alert when no cannon can take this shell type.
	/// </summary>
	private void ShowLoadPopup(ShopLot draggedItem)
	{
		ShopCountableLot shopLot = draggedItem as ShopCountableLot;

		int ind = GetCannonIndToLoad(draggedItem.Type);

		if (ind == -1)
		{
			PopUpController.Instance.showAlertWithMessageKey("HANGAR_MESSAGE_NO_EMPTY_SLOTS", new object[0]);
			return;
		}

		// The count is limited by the room left on the starbase. For example, a lot of 100 with
		// WeaponLimit 500 and ShellsCount 450 loads 50.
		int count = Mathf.Min(shopLot.Count, _starbase.WeaponLimit - _starbase.ShellsCount);

		ShipSlot weaponContainer = new ShipSlot(new ShipWeaponInfo(shopLot.Type, ind, shopLot.Count), true);
		WeaponTransactionView.WeaponTransaction exchange =
			new WeaponTransactionView.WeaponTransaction(ind, shopLot.Type, count, weaponContainer, null);
		WeaponTransactionView.Show(exchange, null);
	}

	/// <summary>
	/// Returns -1 when no cannon qualifies. Cannons are skipped if they are above the starbase
	/// level or broken, if they are loaded with a different type, or if they are empty but in a
	/// sector that does not match the shell. Among the remaining cannons, the one whose on-screen
	/// position is nearest the mouse wins. Squared distance gives the same ordering as true
	/// distance.
	/// </summary>
	private int GetCannonIndToLoad(EntityType type)
	{
		int best = -1;
		float bestDist = float.MaxValue;
		Vector3 mousePos = AstroInput.mousePosition;
		for (int i = 0; i < _starbase.CannonsCount; i++)
		{
			IReadonlyStarbaseCannonModel cannon = _starbase.GetCannonByIndex(i);
			if (cannon.accessibleLevel > _starbase.Level || cannon.broken)
			{
				continue;
			}
			if (cannon.quantity > 0 && cannon.weaponType != type)
			{
				continue;
			}
			if (cannon.quantity <= 0 && cannon.sector != (int)ShellConfig.GetShellSector(type))
			{
				continue;
			}
			Vector3 coordinates = UICamera.current.camera.WorldToScreenPoint(_shownCannons[i].transform.position);
			float d = Vector3.SqrMagnitude(coordinates - mousePos);
			if (d < bestDist)
			{
				bestDist = d;
				best = i;
			}
		}

		return best;
	}
}
