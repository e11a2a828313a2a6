/*
 * Fills a list of storage categories. The minibot category gets its own prefab and binds the first
 * slot of its first row to a drag-drop slot; that item is hidden while a star base is being
 * observed. Other categories get a name label and a weapon icon. On re-enable the list is rebuilt
 * only when it was already initialized and the data has not changed.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Hangar;

public class StorageSlotsObserver : DataListObserverBehaviour {

	[SerializeField] GameObject _miniBotPrefab;

	public override void OnEnable() {
		base.OnEnable();
		// Returns when the list is not initialized or the data has changed, so UpdateData runs
		// only for an initialized list with unchanged data.
		if(!isInited || (isInited && IsDataChanged))
			return;
		UpdateData();
	}
	
	protected override void SetValueToListener(object newValue, GameObject listener) {
		base.SetValueToListener(newValue, listener);

		StorageCategoryStruct iData = newValue as StorageCategoryStruct;
		if(null == iData)
			return;

		if (iData.category == StorageSlotCategory.MINIBOTS)
		{
			GameObject goDraggableSlot = GameObjectUtils.recursiveChildByName (listener, "draggableSlot");
			if(null == goDraggableSlot)
				return;
			
			DragDropSlotItem draggableSlot = goDraggableSlot.GetComponent<DragDropSlotItem>();
			// Missing components or empty rows return early, and the slot stays unassigned.
			if (null == draggableSlot || null == iData.rows || iData.rows.Count < 1)
				return;

			List<StorageSlot> currentRow = iData.rows [0];
			if (null == currentRow || currentRow.Count < 1)
				return;
			
			draggableSlot.Slot = currentRow [0];
			if(null == HangarUiController.Instance)
				return;
			
			// The item is shown only when no star base is being observed. This step is reached
			// only after a slot has been bound and the controller exists.
			GameObjectUtils.setActive(listener, !HangarUiController.Instance.IsStarBaseObserv);
		}
		else
		{
			NGUIUtils.setText(GameObjectUtils.recursiveChildByName(listener, "lblWeaponCategory"), iData.name);
			AstroLords.Domain.WeaponCategory eCat = StorageSlot.GetWeaponCategoryByStorageSlotCategory(iData.category);
			NGUIUtils.setSpriteByName(GameObjectUtils.recursiveChildByName(listener, "sprWeaponIcon"), AtlasManager.GetWeaponCategoryPicName(eCat));
		}
	}
	
	override protected GameObject CreatePrefabByItemData(object itemData, int ind) {
		// This is a direct cast, so an item of any other type throws InvalidCastException here.
		StorageCategoryStruct data = (StorageCategoryStruct)itemData;
		
		if (data.category == StorageSlotCategory.MINIBOTS) {
			return HangarFactory.Instance.createPrefab(_miniBotPrefab, gameObject);
		}
		
		return base.CreatePrefabByItemData(itemData, ind);
	}
}
