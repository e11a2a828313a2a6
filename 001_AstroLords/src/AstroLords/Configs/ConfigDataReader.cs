/*
 * Reading helpers shared by the config classes: maps whose keys are enum member names, and lists
 * of numbers or names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Configs
{
    public static class ConfigDataReader
    {
        /// <summary>
        /// {"MEMBER": value, ...} under the key, each value read by readValue(object, member name);
        /// an absent key gives an empty map.
        /// </summary>
        public static Dictionary<TKey, TValue> ReadEnumMap<TKey, TValue>(CommandData data, string key, Func<CommandData, string, TValue> readValue)
        {
            var result = new Dictionary<TKey, TValue>();
            if (!data.ContainsKey(key))
            {
                return result;
            }
            CommandData map = data.GetCommandData(key);
            foreach (string name in map.GetKeys())
            {
                result[(TKey)Enum.Parse(typeof(TKey), name, true)] = readValue(map, name);
            }
            return result;
        }

        /// <summary>
        /// {"entity name": value, ...} under the key, names as Entity.NameToEntityType reads them.
        /// </summary>
        public static Dictionary<EntityType, TValue> ReadEntityMap<TValue>(CommandData data, string key, Func<CommandData, string, TValue> readValue)
        {
            var result = new Dictionary<EntityType, TValue>();
            if (!data.ContainsKey(key))
            {
                return result;
            }
            CommandData map = data.GetCommandData(key);
            foreach (string name in map.GetKeys())
            {
                result[Entity.NameToEntityType(name)] = readValue(map, name);
            }
            return result;
        }

        public static Dictionary<TKey, int> ReadEnumIntMap<TKey>(CommandData data, string key)
        {
            return ReadEnumMap<TKey, int>(data, key, (map, name) => map.GetInt(name));
        }

        public static Dictionary<TKey, long> ReadEnumLongMap<TKey>(CommandData data, string key)
        {
            return ReadEnumMap<TKey, long>(data, key, (map, name) => map.GetLong(name));
        }

        public static Dictionary<TKey, float> ReadEnumFloatMap<TKey>(CommandData data, string key)
        {
            return ReadEnumMap<TKey, float>(data, key, (map, name) => map.GetFloat(name));
        }

        public static T ReadEnum<T>(CommandData data, string key, T defaultValue)
        {
            if (!data.ContainsKey(key))
            {
                return defaultValue;
            }
            return (T)Enum.Parse(typeof(T), data.GetString(key), true);
        }

        /// <summary>
        /// The items of the array under the key converted to T (numbers, texts or enum names); an
        /// absent key gives an empty list.
        /// </summary>
        public static List<T> ReadList<T>(CommandData data, string key)
        {
            var result = new List<T>();
            if (!data.ContainsKey(key))
            {
                return result;
            }
            foreach (object item in data.GetArray(key))
            {
                result.Add(Convert<T>(item));
            }
            return result;
        }

        public static List<CommandData> ReadObjects(CommandData data, string key)
        {
            var result = new List<CommandData>();
            if (!data.ContainsKey(key))
            {
                return result;
            }
            foreach (object item in data.GetArray(key))
            {
                result.Add((CommandData)item);
            }
            return result;
        }

        public static T Convert<T>(object item)
        {
            if (item is T)
            {
                return (T)item;
            }
            if (typeof(T).IsEnum)
            {
                return item is string
                    ? (T)Enum.Parse(typeof(T), (string)item, true)
                    : (T)Enum.ToObject(typeof(T), System.Convert.ToInt32(item));
            }
            return (T)System.Convert.ChangeType(item, typeof(T));
        }
    }
}
