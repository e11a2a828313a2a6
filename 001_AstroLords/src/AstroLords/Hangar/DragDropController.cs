/*
 * Turns hangar drag-and-drop and taps on weapon and minibot items into weapon transaction popups.
 * Ship slot items register by slot index into a fixed array, which is used to dim slots of other
 * sectors when a drag starts and to reset their Alpha when it ends. A drag runs StartDrag, which
 * disables the ship-info collider, and then ShowCertainTargetTransactionWindow with the drop
 * target. A tap runs ShowAutomaticTargetTransactionWindow, which picks a slot by itself. Both
 * paths try the minibot, unload and load handlers in that order, stop at the first that returns
 * true, and open the popup through showWeaponPopUp; starbase mode (IsStarBaseObserv) swaps in the
 * starbase's cannons and limits.
 */
namespace AstroLords.Hangar
{
    using Assets.Scripts.AstroLords.Config;
    using AstroLords.Domain;
    using static AstroLords.Domain.ShipsConfig;
    using AstroLords.Player;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class DragDropController : BaseBehaviour
    {
        /// <summary>
        /// Disabled while a drag is running and re-enabled by both Show...TransactionWindow entry
        /// points, so it stays off only between StartDrag and the end of the gesture.
        /// </summary>
        [SerializeField]
        private UnityEngine.Collider _openShipInfoCollider;
        /// <summary>
        /// Indexed by ShipSlot.slotIndex; entries are null until RegisterSlotItem fills them, and
        /// every loop over this array skips nulls.
        /// </summary>
        private DragDropSlotItem[] _shipSlots = new DragDropSlotItem[HangarConstants.kShipWeaponSlotsCount];

        /// <summary>
        /// Maps a slot index to its sector, with different mapping for starbase cannons;
        /// ShowLoadWindow compares the result with the transaction slot's quarter.
        /// </summary>
        private int GetQuarter(int index, bool belongsStarbase)
        {
            return (int) WeaponConfigInfo.SlotIndToSector(index, belongsStarbase);
        }

        /// <summary>
        /// Chooses the ship slot a tapped item is loaded into. Among the lord's slots in the item's
        /// quarter, negative-quantity slots are skipped. A slot already holding the same weapon
        /// type with stock is returned at once; otherwise the last empty slot found is used.
        /// Example: the quarter holds an empty slot, then 5 of the same type, so the second slot is
        /// returned. With no match it returns null and shows a popup only when asked.
        /// </summary>
        private ShipSlot GetSlotForAdditionalLoading(DragDropSlotItem slotItem, bool isShowWarningPopup)
        {
            if (HangarUiController.Instance.IsStarBaseObserv)
            {
                return this.getCannonSlot(slotItem);
            }
            // The slots are rebuilt from the lord's current weapon list on each call rather than
            // read from the registered slot items.
            List<ShipWeaponInfo> list = new List<ShipWeaponInfo>();
            foreach (ShipWeaponInfo info in BindingHangarModel.Instance.currentLord.ship.weapons)
            {
                list.Add(info);
            }
            ShipSlot[] slotArray = HangarFactory.Instance.generateShipSlotsByWeapons(list);
            ShipSlot emptySlot = null;
            for (int i = 0; i < slotArray.Length; i++)
            {
                ShipSlot shipSlot = slotArray[i];
                if (shipSlot.quarter == slotItem.Slot.quarter)
                {
                    if (shipSlot.quantity < 0)
                    {
                        continue;
                    }
                    if (shipSlot.quantity == 0)
                    {
                        // Overwritten on each empty match, so the last empty slot in the quarter
                        // wins.
                        emptySlot = shipSlot;
                    }
                    else if ((shipSlot.quantity > 0) && shipSlot.weaponType.Equals(slotItem.Slot.weaponType))
                    {
                        return shipSlot;
                    }
                }
            }
            if (emptySlot != null)
            {
                return emptySlot;
            }
            if (isShowWarningPopup)
            {
                AppFacade.PopUpController.showFormatMessage("HANGAR_MESSAGE_NO_EMPTY_SLOTS", new object[0]);
            }
            return null;
        }

        /// <summary>
        /// Scans starbase cannons in the item's sector that are unlocked at the base's level and
        /// are either empty or hold the same weapon type. A stocked match is returned immediately.
        /// An empty match is kept, so the last one is returned if nothing stocked is found. Returns
        /// null when no cannon qualifies.
        /// </summary>
        private ShipSlot getCannonSlot(DragDropSlotItem slotItem)
        {
            ShipSlot slot = null;
            foreach (AstroLords.Base.Buildings.Starbase.StarbaseCannonModel model in BindingHangarModel.Instance.CurrentStarBase.cannons)
            {
                if (((model.sector == slotItem.Slot.quarter) && (model.accessibleLevel <= BindingHangarModel.Instance.CurrentStarBase.Level)) && ((model.quantity <= 0) || (model.weaponType == slotItem.Slot.weaponType)))
                {
                    slot = new ShipSlot(new ShipWeaponInfo(model.weaponType, model.index, model.quantity));
                    if (model.quantity > 0)
                    {
                        return slot;
                    }
                }
            }
            return slot;
        }

        /// <summary>
        /// Refuses when the global UI strategy forbids dragging, unless isForceAccept is set. Also
        /// refuses when the item or its slot is null, or when there is nothing to move (quantity
        /// &lt;= 0).
        /// </summary>
        private bool IsAccessToStartDrag(DragDropSlotItem slotItem, bool isForceAccept)
        {
            if (!AppGlobalVariables.getUIStrategy.isAccessDragHangarItems && !isForceAccept)
            {
                return false;
            }
            if (((null == slotItem) || (slotItem.Slot == null)) || (slotItem.Slot.quantity <= 0))
            {
                return false;
            }
            DragDropSlotItem[] itemArray = this._shipSlots;
            for (int i = 0; i < itemArray.Length; i++)
            {
                DragDropSlotItem item = itemArray[i];
                // Dims registered slots in other quarters to 0.7; in starbase mode only empty
                // cannons there are dimmed, so loaded ones stay as they are.
                if ((((null != item) && (item != slotItem)) && (item.Slot.quarter != slotItem.Slot.quarter)) && (!HangarUiController.Instance.IsStarBaseObserv || (item.Slot.quantity == 0)))
                {
                    item.Alpha = 0.7f;
                }
            }
            return true;
        }

        /// <summary>
        /// Only ship slots are stored; registering again at the same index replaces the earlier
        /// item.
        /// </summary>
        public void RegisterSlotItem(DragDropSlotItem slotItem)
        {
            if (slotItem.Slot is ShipSlot)
            {
                this._shipSlots[(slotItem.Slot as ShipSlot).slotIndex] = slotItem;
            }
        }

        /// <summary>
        /// Tap path. The collider is re-enabled before the access check, so it comes back even when
        /// the tap is refused.
        /// </summary>
        public bool ShowAutomaticTargetTransactionWindow(DragDropSlotItem slotItem)
        {
            this._openShipInfoCollider.enabled = true;
            if (!this.IsAccessToStartDrag(slotItem, false))
            {
                return false;
            }
            DragDropSlotItem[] itemArray = this._shipSlots;
            for (int i = 0; i < itemArray.Length; i++)
            {
                DragDropSlotItem item = itemArray[i];
                // Sets Alpha to 0 on every registered slot, including the ones IsAccessToStartDrag
                // just dimmed to 0.7.
                if (null != item)
                {
                    item.Alpha = 0f;
                }
            }
            // The minibot handler gets the item as its own target, so a storage minibot passes its
            // target check. The unload handler gets a null target, so any ship slot unloads.
            return ((this.ShowLoadUnloadMiniBotWindow(slotItem, slotItem) || this.ShowUnloadFromShipTransactionWindow(slotItem, null)) || this.ShowAutomaticTargetLoadToShipWindow(slotItem));
        }

        private bool ShowAutomaticTargetLoadToShipWindow(DragDropSlotItem slotItem)
        {
            // Ship slot items are left to the unload handler.
            if ((null == slotItem) || (slotItem.Slot is ShipSlot))
            {
                return false;
            }
            ShipSlot slotForAdditionalLoading = this.GetSlotForAdditionalLoading(slotItem, true);
            if (null == slotForAdditionalLoading)
            {
                // Outside starbase mode the popup was already shown by
                // GetSlotForAdditionalLoading; returning true stops the handler chain.
                if (HangarFacade.uiController.IsStarBaseObserv)
                {
                    AppFacade.PopUpController.showFormatMessage("HANGAR_MESSAGE_NO_EMPTY_SLOTS", new object[0]);
                }
                return true;
            }
            ShipInfo ship = null;
            int quantity = 0;
            EntityType weaponType = slotItem.Slot.weaponType;
            if (BindingHangarModel.Instance.currentLord != null)
            {
                ship = BindingHangarModel.Instance.currentLord.ship;
                // Capped by free capacity. Example: 30 in storage, limit 100, 90 loaded gives
                // Math.Min(30, 10) = 10.
                quantity = Math.Min(slotItem.Slot.quantity, ship.weaponLimit - ship.getCurrentWeaponsCount);
            }
            if (HangarFacade.uiController.IsStarBaseObserv)
            {
                AstroLords.Base.Buildings.IReadonlyStarbaseModel starbase = BaseView2.ShownBase.Starbase;
                // In starbase mode the starbase's weapon limit minus its shells replaces the
                // lord-based value.
                quantity = Math.Min(slotItem.Slot.quantity, starbase.WeaponLimit - starbase.ShellsCount);
            }
            // The capacity warning is shown only on the player's own base; elsewhere the code goes
            // on to build the transaction with this quantity.
            if ((quantity <= 0) && BaseView2.IsPlayersBase)
            {
                if (HangarUiController.Instance.IsStarBaseObserv)
                {
                    PopUpController.Instance.showAlertWithMessageKey("HANGAR_MESSAGE_NO_EMPTY_WEAPON_LIMIT_IN_STARBASE", new object[0]);
                }
                else if (ShipConfig.IsShipPremium(BindingHangarModel.Instance.currentLord.ship.shipType))
                {
                    PopUpController.Instance.showAlertWithMessageKey("NO_EMPTY_SHELLS_CAPACITY", new object[0]);
                }
                else
                {
                    PopUpController.Instance.showFormatMessage("HANGAR_MESSAGE_NO_EMPTY_WEAPON_LIMIT", new object[0]);
                }
                return true;
            }
            // Targets the slot chosen above, carrying the item's weapon type and the capped
            // quantity.
            WeaponTransactionView.WeaponTransaction transaction = new WeaponTransactionView.WeaponTransaction(slotForAdditionalLoading.slotIndex, weaponType, quantity, slotItem.Slot, BindingHangarModel.Instance.currentLord);
            this.showWeaponPopUp(transaction);
            return true;
        }

        /// <summary>
        /// Handles minibot storage slots only. A storage-side item dropped anywhere except another
        /// minibot slot is consumed with no popup.
        /// </summary>
        private bool ShowLoadUnloadMiniBotWindow(DragDropSlotItem slotItem, DragDropSlotItem targetSlotItem)
        {
            if (!(slotItem.Slot is MiniBotStorageSlot))
            {
                return false;
            }
            MiniBotStorageSlot slot = slotItem.Slot as MiniBotStorageSlot;
            if (slot.isStorage && ((null == targetSlotItem) || !(targetSlotItem.Slot is MiniBotStorageSlot)))
            {
                return true;
            }
            // The sign carries the direction: storage loads and the ship side unloads. Example: 4
            // minibots give 4 from storage and -4 from the ship.
            int direction = slot.isStorage ? 1 : -1;
            WeaponTransactionView.WeaponTransaction transaction = new WeaponTransactionView.WeaponTransaction(0, EntityType.Minibot, slot.quantity * direction, slot, BindingHangarModel.Instance.currentLord);
            this.showWeaponPopUp(transaction);
            return true;
        }

        private bool ShowLoadWindow(DragDropSlotItem slotItem, DragDropSlotItem targetSlotItem)
        {
            // Handles only storage-to-ship drops; other pairs fall through by returning false.
            if ((null == targetSlotItem) || (!(targetSlotItem.Slot is ShipSlot) || (slotItem.Slot is ShipSlot)))
            {
                return false;
            }
            ShipSlot targetSlot = (ShipSlot) targetSlotItem.Slot;
            StorageSlot sourceSlot = slotItem.Slot;
            // A loaded target with a different weapon type, or a target with negative quantity,
            // ends the chain silently by returning true.
            if (targetSlotItem.Slot.isUsed && !targetSlot.weaponType.Equals(sourceSlot.weaponType))
            {
                return true;
            }
            if (targetSlotItem.Slot.quantity < 0)
            {
                return true;
            }
            int quantity;
            ShipInfo ship = null;
            if (BindingHangarModel.Instance.currentLord != null)
            {
                ship = BindingHangarModel.Instance.currentLord.ship;
                quantity = Math.Min(sourceSlot.quantity, ship.weaponLimit - ship.getCurrentWeaponsCount);
            }
            else
            {
                // With no lord, the capacity comes from the current starbase.
                quantity = Math.Min(sourceSlot.quantity, BindingHangarModel.Instance.CurrentStarBase.WeaponLimit - BindingHangarModel.Instance.CurrentStarBase.getCurrentWeaponsCount);
            }
            if (HangarFacade.uiController.IsStarBaseObserv)
            {
                AstroLords.Base.Buildings.IReadonlyStarbaseModel starbase = BaseView2.ShownBase.Starbase;
                quantity = Math.Min(sourceSlot.quantity, starbase.WeaponLimit - starbase.ShellsCount);
                // Cannons above the base level refuse the drop; this returns false after its
                // popup.
                if (targetSlotItem.Slot.CannonLevel > BindingHangarModel.Instance.CurrentStarBase.Level)
                {
                    AppFacade.PopUpController.showFormatMessage("HANGAR_MESSAGE_NO_EMPTY_SLOTS", new object[0]);
                    return false;
                }
            }
            if ((quantity <= 0) && BaseView2.IsPlayersBase)
            {
                if (HangarUiController.Instance.IsStarBaseObserv)
                {
                    PopUpController.Instance.showAlertWithMessageKey("HANGAR_MESSAGE_NO_EMPTY_WEAPON_LIMIT_IN_STARBASE", new object[0]);
                }
                else if (ShipConfig.IsShipPremium(BindingHangarModel.Instance.currentLord.ship.shipType))
                {
                    PopUpController.Instance.showAlertWithMessageKey("NO_EMPTY_SHELLS_CAPACITY", new object[0]);
                }
                else
                {
                    PopUpController.Instance.showFormatMessage("HANGAR_MESSAGE_NO_EMPTY_WEAPON_LIMIT", new object[0]);
                }
                return true;
            }
            // Checks whether any registered ship slot already holds the dragged weapon type.
            bool weaponTypeAlreadyInShip = false;
            DragDropSlotItem[] itemArray = this._shipSlots;
            for (int i = 0; i < itemArray.Length; i++)
            {
                DragDropSlotItem item = itemArray[i];
                if ((null != item) && (item.Slot.weaponType == slotItem.Slot.weaponType))
                {
                    weaponTypeAlreadyInShip = true;
                }
            }
            // Outside starbase mode, a type already on the ship may only be loaded into a slot
            // that already has an entry in the ship's weapon list.
            if (!HangarFacade.uiController.IsStarBaseObserv && weaponTypeAlreadyInShip)
            {
                bool targetSlotLoaded = false;
                foreach (ShipWeaponInfo weapon in ship.weapons)
                {
                    if (weapon.slotIndex == targetSlot.slotIndex)
                    {
                        targetSlotLoaded = true;
                        break;
                    }
                }
                if (!targetSlotLoaded)
                {
                    PopUpController.Instance.showAlertWithMessageKey("WEAPON_ALREADY_IN_THE_OTHER_SLOT", new object[0]);
                    return false;
                }
            }
            WeaponTransactionView.WeaponTransaction transaction = new WeaponTransactionView.WeaponTransaction(targetSlot.slotIndex, slotItem.Slot.weaponType, quantity, sourceSlot, BindingHangarModel.Instance.currentLord);
            // Rejects the transaction when its slot's quarter differs from the sector mapped from
            // the target index.
            if (transaction.slot.quarter != this.GetQuarter(transaction.slotIndex, HangarFacade.uiController.IsStarBaseObserv))
            {
                PopUpController.Instance.showAlertWithMessageKey("FAIL_SET_WEAPON", new object[0]);
                return false;
            }
            this.showWeaponPopUp(transaction);
            return true;
        }

        /// <summary>
        /// Unloads a ship slot dropped onto a non-ship target or onto nothing. An empty slot is
        /// consumed silently.
        /// </summary>
        private bool ShowUnloadFromShipTransactionWindow(DragDropSlotItem slotItem, DragDropSlotItem targetSlotItem)
        {
            if (!(slotItem.Slot is ShipSlot) || ((null != targetSlotItem) && (targetSlotItem.Slot is ShipSlot)))
            {
                return false;
            }
            ShipSlot slot = (ShipSlot) slotItem.Slot;
            if (slot.quantity <= 0)
            {
                return true;
            }
            // Negative quantity means unload. Example: 12 shells give -12.
            WeaponTransactionView.WeaponTransaction transaction = new WeaponTransactionView.WeaponTransaction(slot.slotIndex, slotItem.Slot.weaponType, -slot.quantity, slot, BindingHangarModel.Instance.currentLord);
            this.showWeaponPopUp(transaction);
            return true;
        }

        /// <summary>
        /// Drop path. Alpha is reset and the collider restored before the null check, so the drag's
        /// dimming is always undone.
        /// </summary>
        public bool ShowCertainTargetTransactionWindow(DragDropSlotItem slotItem, DragDropSlotItem targetSlotItem)
        {
            DragDropSlotItem[] itemArray = this._shipSlots;
            for (int i = 0; i < itemArray.Length; i++)
            {
                DragDropSlotItem item = itemArray[i];
                if (null != item)
                {
                    item.Alpha = 0f;
                }
            }
            this._openShipInfoCollider.enabled = true;
            if (null == slotItem)
            {
                return false;
            }
            return ((this.ShowLoadUnloadMiniBotWindow(slotItem, targetSlotItem) || this.ShowUnloadFromShipTransactionWindow(slotItem, targetSlotItem)) || this.ShowLoadWindow(slotItem, targetSlotItem));
        }

        public bool StartDrag(DragDropSlotItem slotItem)
        {
            // While a drag is allowed, the ship-info collider is disabled so it cannot catch the
            // gesture.
            bool canStartDrag = this.IsAccessToStartDrag(slotItem, false);
            if (canStartDrag)
            {
                this._openShipInfoCollider.enabled = false;
            }
            return canStartDrag;
        }

        private void showWeaponPopUp(WeaponTransactionView.WeaponTransaction transaction)
        {
            // The lord is passed only for ships; starbase transactions get null.
            if (!HangarFacade.uiController.IsStarBaseObserv)
            {
                WeaponTransactionView.Show(transaction, BindingHangarModel.Instance.currentLord);
            }
            else
            {
                WeaponTransactionView.Show(transaction, null);
            }
        }

        /// <summary>
        /// Clears the entry at the item's slot index; non-ship items are ignored.
        /// </summary>
        public void UnregisterSlotItem(DragDropSlotItem slotItem)
        {
            if (slotItem.Slot is ShipSlot)
            {
                this._shipSlots[(slotItem.Slot as ShipSlot).slotIndex] = null;
            }
        }
    }
}
