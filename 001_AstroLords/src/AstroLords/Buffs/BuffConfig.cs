/*
 * A buff as configured: a predicate path, an addition and a multiplier. The predicate is
 * "/KEY/value/KEY/value/.../NAME/": each KEY (a MacrosPredicate name) is followed by "*" (any
 * value), "${KEY}" (a value the buff receives when it is applied) or a constant (a number or an
 * enum member name), and the last part names the buffed parameter. For example
 * "/BASE_ID/${BASE_ID}/LORD_TYPE/STARBASE/HEALTH_LIMIT/". Data: {"predicate" (or "name"),
 * "addition", "multiplier", "applyingOrder" (number or FIRST/SECOND/THIRD), "type"}.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Shop;
using Astrolords.Datatypes;

#pragma warning disable 612, 618

namespace AstroLords.Buffs
{
    public class BuffConfig
    {
        public enum MacrosPredicate
        {
            BASE_ID,
            BUILDING_ID,
            BUILDING_TYPE,
            LORD_ID,
            LORD_TYPE,
            SHIP_TYPE,
            SHOP_OPERATION,
            WEAPON_SECTOR_INDEX,
            WEAPON_CATEGORY,
            WEAPON_TYPE,
            CATEGORY,
            LOT_CATEGORY,
            LOT_TYPE
        }

        public enum MacrosConfigType
        {
            None,
            Any,
            Macros,
            Constant
        }

        public const string AnyValue = "*";
        private const string MacrosStart = "${";
        private const string MacrosEnd = "}";

        public readonly string FullPredicate;
        public readonly string[] PredicateParts;
        public readonly string Name;
        public readonly float Addition;
        public readonly float Multiplier;
        public readonly BuffApplyOrder Order = BuffApplyOrder.First;
        public readonly BuffType Type = BuffType.Undefined;
        private StatisticsConfigInfo _statisticsCategory;

        public BuffConfig(string fullPredicate)
        {
            FullPredicate = fullPredicate ?? "/";
            PredicateParts = FullPredicate.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            Name = PredicateParts.Length > 0 ? PredicateParts[PredicateParts.Length - 1] : string.Empty;
        }

        public BuffConfig(CommandData data)
            : this(data.ContainsKey("predicate") ? data.GetString("predicate") : data.ContainsKey("name") ? data.GetString("name") : "/")
        {
            Addition = data.ContainsKey("addition") ? data.GetFloat("addition") : 0f;
            Multiplier = data.ContainsKey("multiplier") ? data.GetFloat("multiplier") : 0f;
            if (data.ContainsKey("type"))
            {
                Type = GetBuffType(data.GetString("type"));
            }
            if (data.ContainsKey("applyingOrder"))
            {
                object order = data.GetRawValue("applyingOrder");
                Order = order is string ? BuffsContainer.StringToApplyOrder((string)order) : (BuffApplyOrder)Convert.ToInt32(order);
            }
        }

        public StatisticsConfigInfo statisticsCategory
        {
            get
            {
                if (_statisticsCategory == null)
                {
                    _statisticsCategory = StatisticsConfigInfo.statisticsCategoryByBuffName(Name);
                }
                return _statisticsCategory;
            }
        }

        public string LocalizedTitle
        {
            get { return GetLocalizedTitle(FullPredicate); }
        }

        /// <summary>
        /// "+10% +5" style text of the multiplier and the addition.
        /// </summary>
        public string GetBuffValue
        {
            get { return BuffsContainer.GetValue(Multiplier, Addition); }
        }

        /// <summary>
        /// The multiplier in percent, or the addition when there is one.
        /// </summary>
        public float GetFloatBuffValue
        {
            get { return Addition != 0f ? Addition : Multiplier * 100f; }
        }

        /// <summary>
        /// The index of the key's part in PredicateParts, or -1 when the predicate has no such key.
        /// </summary>
        public int GetPredicateInd(MacrosPredicate predicate)
        {
            string key = predicate.ToString();
            for (int i = 0; i < PredicateParts.Length - 1; i += 2)
            {
                if (PredicateParts[i] == key)
                {
                    return i;
                }
            }
            return -1;
        }

        public MacrosConfigType GetPredicateType(MacrosPredicate predicate)
        {
            string value = GetPredicateValue(predicate);
            if (value == null)
            {
                return MacrosConfigType.None;
            }
            if (value == AnyValue)
            {
                return MacrosConfigType.Any;
            }
            if (value.StartsWith(MacrosStart) && value.EndsWith(MacrosEnd))
            {
                return MacrosConfigType.Macros;
            }
            return MacrosConfigType.Constant;
        }

        /// <summary>
        /// The text after the key, or null when the predicate has no such key.
        /// </summary>
        public string GetPredicateValue(MacrosPredicate predicate)
        {
            int ind = GetPredicateInd(predicate);
            return ind == -1 || ind + 1 >= PredicateParts.Length ? null : PredicateParts[ind + 1];
        }

        /// <summary>
        /// The constant given for the key as a number (an enum member name gives its value), or -1
        /// when the key is absent or not a constant.
        /// </summary>
        public long GetConstantValue(MacrosPredicate predicate)
        {
            if (GetPredicateType(predicate) != MacrosConfigType.Constant)
            {
                return -1;
            }
            string value = GetPredicateValue(predicate);
            long number;
            if (long.TryParse(value, out number))
            {
                return number;
            }
            switch (predicate)
            {
                case MacrosPredicate.BUILDING_TYPE:
                case MacrosPredicate.LORD_TYPE:
                case MacrosPredicate.WEAPON_TYPE:
                case MacrosPredicate.LOT_TYPE:
                    return (long)Entity.NameToEntityType(value);
                case MacrosPredicate.CATEGORY:
                case MacrosPredicate.LOT_CATEGORY:
                    return (long)Entity.NameToEntityCategory(value);
                case MacrosPredicate.WEAPON_CATEGORY:
                    return EnumValue(typeof(WeaponCategory), value);
                case MacrosPredicate.SHOP_OPERATION:
                    return EnumValue(typeof(ShopController2.ShopOperation), value);
                case MacrosPredicate.SHIP_TYPE:
                    return EnumValue(typeof(ShipType), value);
                default:
                    return -1;
            }
        }

        private static long EnumValue(Type enumType, string name)
        {
            return Enum.IsDefined(enumType, name) ? Convert.ToInt64(Enum.Parse(enumType, name)) : -1;
        }

        /// <summary>
        /// Whether both buff the same parameter under the same predicate, whatever their values.
        /// </summary>
        public bool MacrosAndNameEquals(BuffConfig other)
        {
            return other != null && FullPredicate == other.FullPredicate;
        }

        public static BuffType GetBuffType(string type)
        {
            try
            {
                return (BuffType)Enum.Parse(typeof(BuffType), type, true);
            }
            catch (ArgumentException)
            {
                return BuffType.Undefined;
            }
        }

        public static string GetLocalizedTitle(string fullPredicate)
        {
            return AstroLordsLocalization.getFormat("predicate_{0}_title", fullPredicate);
        }

        public static string GetLocalizedDescription(string fullPredicate)
        {
            return AstroLordsLocalization.getFormat("predicate_{0}_description", fullPredicate);
        }

        /// <summary>
        /// The summed multipliers and additions of the buffs, as in "+5% +150".
        /// </summary>
        public static string GetShownTotalValue(IEnumerable<BuffConfigAndDescriptorPair> buffs)
        {
            float multiplier = 0f;
            float addition = 0f;
            foreach (BuffConfigAndDescriptorPair buff in buffs)
            {
                multiplier += buff.Config.Multiplier;
                addition += buff.Config.Addition;
            }
            return BuffsContainer.GetValue(multiplier, addition);
        }
    }
}
