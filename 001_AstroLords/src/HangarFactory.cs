/*
 * Turns server data into hangar view structures: a fixed-size array of ship slots from a lord's
 * weapon list, and a storage structure that groups store weapons by category into rows of up to
 * three slots. Weapon slots start as placeholders and are then overwritten by the supplied weapons
 * at their slot index. Storage categories are collected in a dictionary, filled through
 * addStorageSlotToCategory and sorted by category value. Callers reach the factory through the
 * shared Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;

public class HangarFactory : AppFactory {

    #region Singletone
    /// <summary>
    /// Created in the static initializer; Instance just returns this object.
    /// </summary>
    private static readonly HangarFactory SingletonInstance = new HangarFactory();
    public static HangarFactory Instance {
        get {
            return SingletonInstance;
        }
    }
    #endregion

    public readonly Vector3 slotIconScale = new Vector3( 54, 54, 0 );

    /// <summary>
    /// Always returns kShipWeaponSlotsCount entries; a null weapon list yields only placeholders.
    /// </summary>
    public ShipSlot[] generateShipSlotsByWeapons( List<ShipWeaponInfo> weapons ) {
        ShipSlot[] shipSlots = new ShipSlot[HangarConstants.kShipWeaponSlotsCount];

        weapons = (weapons == null) ? new List<ShipWeaponInfo>() : weapons;

        for( int i=0; i < HangarConstants.kShipWeaponSlotsCount; ++i ) {
            EntityType slotType;

            // Slots 0, 1 and 2 default to Move, Shield and Bazooka; every later slot defaults to
            // None.
            switch( i ) {
                case 0:
                    slotType = EntityType.Move;
                    break;
                case 1:
                    slotType = EntityType.Shield;
                    break;
                case 2:
                    slotType = EntityType.Bazooka;
                    break;
                default:
                    slotType = EntityType.None;
                    break;
            }

            shipSlots[i] = new ShipSlot( new ShipWeaponInfo( slotType, i, 0 ) );
        }

        // A weapon whose slotIndex is outside 0..11 throws IndexOutOfRangeException; when two
        // weapons share an index, the later one wins.
        foreach( ShipWeaponInfo weaponInfo in weapons ) {
            ShipSlot shipSlot = new ShipSlot( weaponInfo );
            shipSlots[shipSlot.slotIndex] = shipSlot;
        }

        // Any slot whose quantity is zero is rebuilt as a fresh placeholder at its index. It keeps
        // its current weapon type, not the default from the first loop, so a supplied
        // zero-quantity weapon at index 5 becomes a placeholder of that weapon's type.
        for( int i = 0; i < HangarConstants.kShipWeaponSlotsCount; ++i ) {
			if ( shipSlots[i] != null && shipSlots[i].isUsed ) {
				continue;
			}

            shipSlots[i] = new ShipSlot( new ShipWeaponInfo( shipSlots[i].weaponType, i, 0 ) );
        }

        return shipSlots;
    }

    /// <summary>
    /// Builds three lists: non-unique weapons plus a minibot category, unique weapons only, and all
    /// weapons plus a minibot category, each sorted by category.
    /// </summary>
    public StorageStruct generateStorageStructFromStore( StoreInfo storeInfo ) {
        var res = new StorageStruct();
        res.baseSlots = new List<StorageCategoryStruct>();
        res.unicalSlots = new List<StorageCategoryStruct>();
        res.allSlots = new List<StorageCategoryStruct>();
        
        var data = GetCategoriesFromStore(storeInfo, false);
        var unicalData = GetCategoriesFromStore(storeInfo, true);
        var mixed = GetCategoriesFromStoreMixed(storeInfo);

        foreach( var row in unicalData ) {
            res.unicalSlots.Add(row);
        }
        foreach( var row in data ) {
            res.baseSlots.Add(row);
        }
        foreach( var row in mixed ) {
            res.allSlots.Add(row);
        }
        return res;
    }

    /// <summary>
    /// Appends to the last row and opens a new row when there is none or the last one already holds
    /// three; e.g. seven slots give rows of 3, 3 and 1.
    /// </summary>
    private void addStorageSlotToCategory( StorageSlot slot, StorageCategoryStruct category ) {
        if ( category.rows.Count == 0 || category.rows[ category.rows.Count - 1 ].Count >= 3 ) {
            category.rows.Add( new List<StorageSlot>() );
        }
        
        category.rows[ category.rows.Count - 1].Add( slot );
    }

    /// <summary>
    /// Skips weapons with zero quantity and weapons whose config unique flag differs from the
    /// argument; only the non-unique list gets the minibot category.
    /// </summary>
    private List<StorageCategoryStruct> GetCategoriesFromStore( StoreInfo storeInfo, bool unique ) {
        var categoryMap = new Dictionary<StorageSlotCategory, StorageCategoryStruct>();
        StorageCategoryStruct category;
        
        if( !unique ) {
            category = new StorageCategoryStruct( StorageSlotCategory.MINIBOTS );
            addStorageSlotToCategory( new MiniBotStorageSlot( true ), category );
            categoryMap.Add( category.category, category );
        }
        foreach( BaseWeaponInfo weapon in storeInfo.weapons ) {
            if( weapon.quantity == 0 ) {
                continue;
            }

            if ( weapon.config.unique != unique ) {
                continue;
            }
            // This slot serves only to find the category; a second StorageSlot for the same weapon
            // is the one that gets stored.
            var slot = new StorageSlot( weapon );
            if( !categoryMap.ContainsKey( slot.category ) ) {
                categoryMap.Add( slot.category, new StorageCategoryStruct( slot.category ) );
            }
            category = categoryMap[slot.category];
            addStorageSlotToCategory( new StorageSlot( weapon ), category );
        }

        var array = categoryMap.ToList();

        var res = new List<StorageCategoryStruct>();
        // Orders by the enum's underlying value, not by insertion order.
        var iter = array.OrderBy( x => x.Value.category );
        foreach( var value in iter ) {
            res.Add( value.Value );
        }

        return res;
    }

    /// <summary>
    /// Works like GetCategoriesFromStore without the unique filter, so unique and non-unique
    /// weapons share categories, and the minibot category is always present.
    /// </summary>
    private List<StorageCategoryStruct> GetCategoriesFromStoreMixed( StoreInfo storeInfo ) {
        var categoryMap = new Dictionary<StorageSlotCategory, StorageCategoryStruct>();
        StorageCategoryStruct category;
        
        category = new StorageCategoryStruct( StorageSlotCategory.MINIBOTS );
        addStorageSlotToCategory( new MiniBotStorageSlot( true ), category );
        categoryMap.Add( category.category, category );
        foreach( BaseWeaponInfo weapon in storeInfo.weapons ) {
            if( weapon.quantity == 0 ) {
                continue;
            }
            var slot = new StorageSlot( weapon );
            if( !categoryMap.ContainsKey( slot.category ) ) {
                categoryMap.Add( slot.category, new StorageCategoryStruct( slot.category ) );
            }

            category = categoryMap[slot.category];
            addStorageSlotToCategory( new StorageSlot( weapon ), category );
        }

        var array = categoryMap.ToList();

        var res = new List<StorageCategoryStruct>();
        var iter = array.OrderBy( x => x.Value.category );
        foreach( var value in iter ) {
            res.Add( value.Value );
        }

        return res;
    }
}
