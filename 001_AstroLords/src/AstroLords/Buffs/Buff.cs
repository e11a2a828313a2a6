/*
 * A buff in effect: its config, the values that its "${KEY}" macros stand for, and its source.
 * The predicate "/KEY/value/.../NAME/" is read as key/value pairs (each KEY a known predicate key)
 * followed by the name of the buffed value, which may hold slashes ("MARKET/TAX"). A value is "*"
 * (any), a macro (the given value, or any when none is given) or a constant (a number or a name
 * that converts to one, as "STARBASE" in "/LORD_TYPE/STARBASE/").
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Shop;

namespace AstroLords.Buffs
{
    public class Buff
    {
        private const long AnyValue = long.MinValue;

        private static readonly HashSet<string> _predicateKeys = new HashSet<string>();

        public readonly BuffConfig Config;
        public readonly BuffableDescriptor Descriptor;
        private readonly Dictionary<BuffConfig.MacrosPredicate, long> _macros;
        // The predicate's pairs, each value already converted (AnyValue for "*" and open macros).
        private readonly List<KeyValuePair<string, long>> _values = new List<KeyValuePair<string, long>>();
        private readonly string _target;

        static Buff()
        {
            Init();
        }

        public Buff(CommandData data)
            : this(new BuffConfig(data), null,
                data.ContainsKey("source") ? BuffableDescriptor.buffableDescriptorByCommandData(data.GetCommandDataOrNull("source")) : null)
        {
        }

        public Buff(BuffConfig config, Dictionary<BuffConfig.MacrosPredicate, long> macros)
            : this(config, macros, (BuffableDescriptor)null)
        {
        }

        public Buff(BuffsContainer container, Dictionary<BuffConfig.MacrosPredicate, long> macros)
            : this(ConfigOf(container), macros, container.Descriptor)
        {
        }

        public Buff(BuffConfig config, Dictionary<BuffConfig.MacrosPredicate, long> macros, BuffableDescriptor descriptor)
        {
            Config = config;
            Descriptor = descriptor;
            _macros = macros != null ? new Dictionary<BuffConfig.MacrosPredicate, long>(macros) : new Dictionary<BuffConfig.MacrosPredicate, long>();

            string[] parts = config.PredicateParts;
            int i = 0;
            while (i + 2 < parts.Length && _predicateKeys.Contains(parts[i]))
            {
                _values.Add(new KeyValuePair<string, long>(parts[i], ResolveValue(parts[i], parts[i + 1])));
                i += 2;
            }
            _target = string.Join("/", parts, i, parts.Length - i);
        }

        /// <summary>
        /// Fills the table of the predicate keys: the macros of BuffConfig and the keys a
        /// PredicatesCollection may hold.
        /// </summary>
        public static void Init()
        {
            if (_predicateKeys.Count > 0)
            {
                return;
            }
            foreach (string name in Enum.GetNames(typeof(BuffConfig.MacrosPredicate)))
            {
                _predicateKeys.Add(name);
            }
            _predicateKeys.Add(PredicatesCollection.EntityTypeKey);
            _predicateKeys.Add(PredicatesCollection.CardTypeKey);
            _predicateKeys.Add(PredicatesCollection.BattleTypeKey);
        }

        /// <summary>
        /// The value of the key in this buff (a constant or the value given for its macro), or -1
        /// when the key is absent, "*" or an open macro.
        /// </summary>
        public long GetValueByMacrosPredicate(BuffConfig.MacrosPredicate predicate)
        {
            long value;
            return TryGetValue(predicate.ToString(), out value) && value != AnyValue ? value : -1;
        }

        public bool AppliesTo(BuffableNumber buffable)
        {
            return AppliesTo(buffable.Name, buffable.Predicates);
        }

        /// <summary>
        /// Whether the buff acts on a value of that name bound to those predicates: the names are
        /// equal and every value this buff fixes is the one the predicates hold.
        /// </summary>
        public bool AppliesTo(string name, PredicatesCollection predicates)
        {
            if (_target != TrimName(name))
            {
                return false;
            }
            foreach (KeyValuePair<string, long> pair in _values)
            {
                long value;
                if (pair.Value != AnyValue && (!predicates.TryGetValue(pair.Key, out value) || value != pair.Value))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether every value this buff can act on is one the other buff acts on too.
        /// </summary>
        public bool IsSubsetOf(Buff other)
        {
            if (_target != other._target)
            {
                return false;
            }
            foreach (KeyValuePair<string, long> pair in other._values)
            {
                long value;
                if (pair.Value != AnyValue && (!TryGetValue(pair.Key, out value) || value != pair.Value))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether some value exists that both buffs act on.
        /// </summary>
        public bool IntersectionExists(Buff other)
        {
            if (_target != other._target)
            {
                return false;
            }
            foreach (KeyValuePair<string, long> pair in _values)
            {
                long value;
                if (pair.Value != AnyValue && other.TryGetValue(pair.Key, out value) && value != AnyValue && value != pair.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            Buff other = obj as Buff;
            if (other == null || other.Config.FullPredicate != Config.FullPredicate || other.Config.Addition != Config.Addition
                || other.Config.Multiplier != Config.Multiplier || other.Config.Order != Config.Order
                || !Equals(other.Descriptor, Descriptor) || other._macros.Count != _macros.Count)
            {
                return false;
            }
            foreach (KeyValuePair<BuffConfig.MacrosPredicate, long> macro in _macros)
            {
                long value;
                if (!other._macros.TryGetValue(macro.Key, out value) || value != macro.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return Config.FullPredicate.GetHashCode() ^ Config.Addition.GetHashCode() ^ Config.Multiplier.GetHashCode();
        }

        public override string ToString()
        {
            return Config.FullPredicate + " +" + Config.Addition + " *" + Config.Multiplier;
        }

        /// <summary>
        /// The number a constant of the key stands for: a number as it is, an entity, category,
        /// ship, weapon category, shop operation or battle type name as its value; null for a
        /// name the client doesn't know.
        /// </summary>
        public static long? ConstantToNumber(string key, string constant)
        {
            long number;
            if (long.TryParse(constant, out number))
            {
                return number;
            }
            switch (key)
            {
                case "LORD_TYPE":
                case "WEAPON_TYPE":
                case "LOT_TYPE":
                case "BUILDING_TYPE":
                case PredicatesCollection.EntityTypeKey:
                case PredicatesCollection.CardTypeKey:
                    EntityType type = Entity.NameToEntityType(constant);
                    return type == EntityType.Unknown ? (long?)null : (long)type;
                case "CATEGORY":
                case "LOT_CATEGORY":
                    return (long)Entity.NameToEntityCategory(constant);
                case "SHIP_TYPE":
                    return EnumValue<ShipType>(constant);
                case "WEAPON_CATEGORY":
                    return EnumValue<WeaponCategory>(constant);
                case "SHOP_OPERATION":
                    return EnumValue<ShopController2.ShopOperation>(constant);
                case PredicatesCollection.BattleTypeKey:
                    return (long)Entity.StringToBattleType(constant);
                default:
                    return null;
            }
        }

        internal string Target
        {
            get { return _target; }
        }

        internal static string TrimName(string name)
        {
            return name == null ? string.Empty : name.Trim('/');
        }

        private bool TryGetValue(string key, out long value)
        {
            foreach (KeyValuePair<string, long> pair in _values)
            {
                if (pair.Key == key)
                {
                    value = pair.Value;
                    return true;
                }
            }
            value = AnyValue;
            return false;
        }

        private long ResolveValue(string key, string value)
        {
            if (value == BuffConfig.AnyValue)
            {
                return AnyValue;
            }
            if (value.StartsWith("${") && value.EndsWith("}"))
            {
                string macro = value.Substring(2, value.Length - 3);
                long given;
                if (Enum.IsDefined(typeof(BuffConfig.MacrosPredicate), macro)
                    && _macros.TryGetValue((BuffConfig.MacrosPredicate)Enum.Parse(typeof(BuffConfig.MacrosPredicate), macro), out given))
                {
                    return given;
                }
                return AnyValue;
            }
            // A name that converts to nothing fixes a value no buffable holds.
            long? constant = ConstantToNumber(key, value);
            return constant.HasValue ? constant.Value : AnyValue + 1;
        }

        private static long? EnumValue<T>(string name)
        {
            foreach (string member in Enum.GetNames(typeof(T)))
            {
                if (string.Equals(member, name, StringComparison.OrdinalIgnoreCase))
                {
                    return Convert.ToInt64(Enum.Parse(typeof(T), member));
                }
            }
            return null;
        }

        private static BuffConfig ConfigOf(BuffsContainer container)
        {
            var data = new CommandData();
            data.SetString("predicate", container.FullPredicate);
            data.SetFloat("addition", container.Addition);
            data.SetFloat("multiplier", container.Multiplier);
            data.SetInt("applyingOrder", (int)container.ApplyOrder);
            data.SetString("type", container.Type.ToString());
            return new BuffConfig(data);
        }
    }
}
