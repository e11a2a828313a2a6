/*
 * The macros a buffable value is bound to, in the order they were added: BASE_ID 5, LORD_TYPE
 * WARRIOR, ... Each value is kept as the number a buff predicate's constant converts to (see
 * Buff.ConstantToNumber), so "/LORD_TYPE/STARBASE/" matches AddLordType(EntityType.Starbase).
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using AstroLords.Domain;
using AstroLords.Shop;

namespace AstroLords.Buffs
{
    /// <summary>
    /// Each Add method returns this same instance, so calls chain: new
    /// PredicatesCollection().AddBaseId(5).AddLordType(type).
    /// </summary>
    public class PredicatesCollection
    {
        /// <summary>
        /// The Add methods store their values under these keys, and ContainsKey and TryGetValue
        /// look values up by the same strings.
        /// </summary>
        public const string BaseIdKey = "BASE_ID";
        public const string LordIdKey = "LORD_ID";
        public const string LordTypeKey = "LORD_TYPE";
        public const string ShipTypeKey = "SHIP_TYPE";
        public const string WeaponSectorIndexKey = "WEAPON_SECTOR_INDEX";
        public const string WeaponCategoryKey = "WEAPON_CATEGORY";
        public const string WeaponTypeKey = "WEAPON_TYPE";
        public const string CategoryKey = "CATEGORY";
        public const string EntityTypeKey = "ENTITY_TYPE";
        public const string LotCategoryKey = "LOT_CATEGORY";
        public const string LotTypeKey = "LOT_TYPE";
        public const string ShopOperationKey = "SHOP_OPERATION";
        public const string CardTypeKey = "CARD_TYPE";
        public const string BattleTypeKey = "BATTLE_TYPE";

        /// <summary>
        /// Kept as a list of pairs rather than a dictionary, so the order survives. Add keeps at
        /// most one pair per key, and a key added again moves to the end:
        /// AddBaseId(5).AddLordId(7).AddBaseId(9) leaves [LORD_ID 7, BASE_ID 9].
        /// </summary>
        private readonly List<KeyValuePair<string, long>> _values = new List<KeyValuePair<string, long>>();

        public PredicatesCollection AddBaseId(long baseId)
        {
            return Add(BaseIdKey, baseId);
        }

        public PredicatesCollection AddLordId(long lordId)
        {
            return Add(LordIdKey, lordId);
        }

        public PredicatesCollection AddLordType(EntityType lordType)
        {
            // An enum is stored as its underlying numeric value, widened to long.
            return Add(LordTypeKey, (long)lordType);
        }

        public PredicatesCollection AddShipType(ShipType shipType)
        {
            return Add(ShipTypeKey, (long)shipType);
        }

        public PredicatesCollection AddWeaponSectorIndex(int sector)
        {
            // The int sector index is widened to long.
            return Add(WeaponSectorIndexKey, sector);
        }

        public PredicatesCollection AddWeaponCategory(WeaponCategory category)
        {
            return Add(WeaponCategoryKey, (long)category);
        }

        public PredicatesCollection AddWeaponType(EntityType weaponType)
        {
            return Add(WeaponTypeKey, (long)weaponType);
        }

        public PredicatesCollection AddCategory(EntityCategory category)
        {
            return Add(CategoryKey, (long)category);
        }

        public PredicatesCollection AddEntityType(EntityType type)
        {
            return Add(EntityTypeKey, (long)type);
        }

        public PredicatesCollection AddLotCategory(EntityCategory category)
        {
            return Add(LotCategoryKey, (long)category);
        }

        public PredicatesCollection AddLotType(EntityType type)
        {
            return Add(LotTypeKey, (long)type);
        }

        public PredicatesCollection AddShopOperation(ShopController2.ShopOperation operation)
        {
            return Add(ShopOperationKey, (long)operation);
        }

        public PredicatesCollection AddCardType(EntityType cardType)
        {
            return Add(CardTypeKey, (long)cardType);
        }

        public PredicatesCollection AddBattleType(BattleType battleType)
        {
            return Add(BattleTypeKey, (long)battleType);
        }

        /// <summary>
        /// The new collection gets its own list. The pairs are structs holding a string and a long,
        /// so adding to the copy leaves this collection as it was.
        /// </summary>
        public PredicatesCollection Copy()
        {
            var copy = new PredicatesCollection();
            copy._values.AddRange(_values);
            return copy;
        }

        /// <summary>
        /// Only the presence of the key is reported; the value found is discarded.
        /// </summary>
        public bool ContainsKey(string key)
        {
            long value;
            return TryGetValue(key, out value);
        }

        /// <summary>
        /// Runs a linear scan over the pairs. Since a key is stored at most once, the first match
        /// is the only one.
        /// </summary>
        public bool TryGetValue(string key, out long value)
        {
            foreach (KeyValuePair<string, long> pair in _values)
            {
                if (pair.Key == key)
                {
                    value = pair.Value;
                    return true;
                }
            }
            // A missing key yields 0, which a stored 0 also yields, so only the return value tells
            // the two cases apart.
            value = 0;
            return false;
        }

        private PredicatesCollection Add(string key, long value)
        {
            // A key added again replaces the earlier value.
            _values.RemoveAll(pair => pair.Key == key);
            _values.Add(new KeyValuePair<string, long>(key, value));
            // Returns this so the public Add methods can chain.
            return this;
        }
    }
}
