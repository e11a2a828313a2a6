/*
 * A JSON object that travels between the game and its server, read and written by key. Values are
 * kept as they were set or parsed: string, bool, int, long, float, double, null, a nested
 * CommandData for an object and an ArrayList for an array. Set stores the reference, so an
 * object or list filled after it was set is sent as it stands when ToJson runs. Numeric getters
 * convert, so a value set with SetLong reads with GetInt and the other way round. A getter
 * without a default throws KeyNotFoundException for an absent key; CommandDataConverter parses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace Astrolords.Datatypes
{
    public class CommandData
    {
        /// <summary>
        /// Key under which the server command travels as an int: the ServerCommand constructor
        /// writes it, and ContainsServerCommand and GetServerCommand read it back.
        /// </summary>
        private const string CommandKey = "cmd";

        /// <summary>
        /// One value per key: setting a key again replaces its value, so ToJson writes each key
        /// once.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public CommandData()
        {
        }

        public CommandData(ServerCommand command)
        {
            // Stored as int, so GetServerCommand's GetInt reads it directly without conversion.
            SetInt(CommandKey, (int)command);
        }

        #region Keys

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public string[] GetKeys()
        {
            // Returns a snapshot array, so a caller may set or add keys while looping over it
            // without disturbing the dictionary's enumeration.
            string[] keys = new string[_values.Count];
            _values.Keys.CopyTo(keys, 0);
            return keys;
        }

        public bool ContainsServerCommand()
        {
            return ContainsKey(CommandKey);
        }

        public ServerCommand GetServerCommand()
        {
            // GetInt accepts any numeric form, so a command parsed as long or double still reads;
            // an absent cmd key throws KeyNotFoundException.
            return (ServerCommand)GetInt(CommandKey);
        }

        /// <summary>
        /// A shallow copy: nested objects and arrays are the same instances as held here.
        /// </summary>
        public Dictionary<string, object> GetCopyOfDictonary()
        {
            return new Dictionary<string, object>(_values);
        }

        #endregion

        #region Getters

        public object GetRawValue(string key)
        {
            object value;
            // Absence throws, but a key present with a null value returns null; the defaulted
            // getters instead treat null like absence.
            if (!_values.TryGetValue(key, out value))
            {
                throw new KeyNotFoundException("CommandData has no key '" + key + "'");
            }
            return value;
        }

        public string GetString(string key)
        {
            return ToStringValue(GetRawValue(key));
        }

        public string GetString(string key, string defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? ToStringValue(value) : defaultValue;
        }

        public string GetStringOrEmpty(string key)
        {
            return GetString(key, string.Empty);
        }

        public string TryGetString(string key)
        {
            return GetString(key, null);
        }

        public int GetInt(string key)
        {
            // Example: a stored 2.9 gives 2, a text "12" gives 12, and a stored null gives 0,
            // through ToInt and CheckNumeric.
            return ToInt(key, GetRawValue(key));
        }

        public int GetInt(string key, int defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? ToInt(key, value) : defaultValue;
        }

        public long GetLong(string key)
        {
            return ToLong(key, GetRawValue(key));
        }

        public long GetLong(string key, long defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? ToLong(key, value) : defaultValue;
        }

        public float GetFloat(string key)
        {
            return ToFloat(key, GetRawValue(key));
        }

        public float GetFloat(string key, float defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? ToFloat(key, value) : defaultValue;
        }

        public bool GetBool(string key)
        {
            // Reads true, false, "1", "0", "true" and numbers, where any non-zero number counts as
            // true; see ToBool.
            return ToBool(key, GetRawValue(key));
        }

        public bool GetBool(string key, bool defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? ToBool(key, value) : defaultValue;
        }

        /// <summary>
        /// The list held under the key, not a copy; null when the value is null.
        /// </summary>
        public ArrayList GetArray(string key)
        {
            return ToArray(key, GetRawValue(key));
        }

        public ArrayList GetArray(string key, ArrayList defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value != null ? ToArray(key, value) : defaultValue;
        }

        /// <summary>
        /// The nested object held under the key, not a copy; null when the value is null.
        /// </summary>
        public CommandData GetCommandData(string key)
        {
            // A stored null returns null rather than throwing; only a value of another type is an
            // error.
            object value = GetRawValue(key);
            if (value == null)
            {
                return null;
            }
            CommandData data = value as CommandData;
            if (data == null)
            {
                throw WrongType(key, value, "an object");
            }
            return data;
        }

        /// <summary>
        /// Null when the key is absent or does not hold an object.
        /// </summary>
        public CommandData GetCommandDataOrNull(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value as CommandData : null;
        }

        /// <summary>
        /// Reads a nested object with x and y keys, e.g. {"x":3,"y":5.5} gives (3, 5.5).
        /// </summary>
        public Vector2 GetVector2(string key)
        {
            CommandData point = GetCommandData(key);
            // A null nested value is reported as the wrong type, so this getter never returns a
            // default vector.
            if (point == null)
            {
                throw WrongType(key, null, "an object with x and y");
            }
            // Both x and y must be present, else KeyNotFoundException; a text such as "3" is
            // parsed by ToFloat.
            return new Vector2(point.GetFloat("x"), point.GetFloat("y"));
        }

        #endregion

        #region Setters

        public void SetString(string key, string value)
        {
            // A null text is stored as null, written as JSON null and read by the defaulted
            // getters as absent.
            _values[key] = value;
        }

        public void SetInt(string key, int value)
        {
            _values[key] = value;
        }

        public void SetLong(string key, long value)
        {
            _values[key] = value;
        }

        public void SetFloat(string key, float value)
        {
            _values[key] = value;
        }

        public void SetBool(string key, bool value)
        {
            _values[key] = value;
        }

        public void SetArray(string key, ArrayList value)
        {
            _values[key] = value;
        }

        public void SetCommandData(string key, CommandData value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// Stores a parsed value as it is, for CommandDataConverter.
        /// </summary>
        internal void SetRawValue(string key, object value)
        {
            // No type check: the value stays as parsed and the getters convert it when read.
            _values[key] = value;
        }

        #endregion

        #region JSON

        public string ToJson()
        {
            // LitJson's JsonWriter builds the text in memory; WriteObject recurses through nested
            // objects and arrays before ToString returns it.
            JsonWriter writer = new JsonWriter();
            WriteObject(writer, this);
            return writer.ToString();
        }

        public override string ToString()
        {
            return ToJson();
        }

        private static void WriteObject(JsonWriter writer, CommandData data)
        {
            writer.WriteObjectStart();
            foreach (KeyValuePair<string, object> pair in data._values)
            {
                writer.WritePropertyName(pair.Key);
                WriteValue(writer, pair.Value);
            }
            writer.WriteObjectEnd();
        }

        private static void WriteValue(JsonWriter writer, object value)
        {
            if (value == null)
            {
                // The cast picks the string overload, which emits JSON null; every null value
                // takes this path whatever key it sits under.
                writer.Write((string)null);
            }
            else if (value is CommandData)
            {
                WriteObject(writer, (CommandData)value);
            }
            else if (value is string)
            {
                // Strings are matched here before the IEnumerable branch below, which would
                // otherwise write them as arrays of characters.
                writer.Write((string)value);
            }
            else if (value is bool)
            {
                writer.Write((bool)value);
            }
            else if (value is int || value is short || value is ushort || value is byte || value is sbyte)
            {
                // Smaller integer types are widened to int, for which JsonWriter has an overload.
                writer.Write(Convert.ToInt32(value));
            }
            else if (value is long || value is uint)
            {
                // uint goes through long because values above int's range, such as 4000000000,
                // would not fit in int.
                writer.Write(Convert.ToInt64(value));
            }
            else if (value is ulong)
            {
                writer.Write((ulong)value);
            }
            else if (value is float)
            {
                writer.Write((float)value);
            }
            else if (value is double)
            {
                writer.Write((double)value);
            }
            else if (value is decimal)
            {
                writer.Write((decimal)value);
            }
            else if (value is char)
            {
                writer.Write(value.ToString());
            }
            else if (value is Enum)
            {
                // Enums are written as their numeric value, not their name; a ServerCommand stored
                // directly would appear as a number.
                writer.Write(Convert.ToInt64(value));
            }
            else if (value is IDictionary)
            {
                // IDictionary is tested before IEnumerable because a dictionary is also enumerable
                // and would otherwise be written as an array.
                writer.WriteObjectStart();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    // Dictionary keys become property names through invariant text, e.g. an int
                    // key 7 becomes "7".
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(writer, entry.Value);
                }
                writer.WriteObjectEnd();
            }
            else if (value is IEnumerable)
            {
                writer.WriteArrayStart();
                foreach (object item in (IEnumerable)value)
                {
                    WriteValue(writer, item);
                }
                writer.WriteArrayEnd();
            }
            else
            {
                JsonMapper.ToJson(value, writer);
            }
        }

        #endregion

        #region Conversions

        private static string ToStringValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            string text = value as string;
            if (text != null)
            {
                return text;
            }
            if (value is bool)
            {
                // Lower-case to match JSON, where bool.ToString would give "True" and "False".
                return (bool)value ? "true" : "false";
            }
            if (value is CommandData || value is ArrayList)
            {
                // A nested object or array reads as its JSON text, e.g. {"x":1}.
                JsonWriter writer = new JsonWriter();
                WriteValue(writer, value);
                return writer.ToString();
            }
            IFormattable formattable = value as IFormattable;
            // Numbers use invariant culture, so the decimal separator is a dot; "R" keeps a float
            // or double round-trippable, and enums skip formatting and give their member name via
            // ToString.
            return formattable != null && !(value is Enum)
                ? formattable.ToString(value is float || value is double ? "R" : null, CultureInfo.InvariantCulture)
                : value.ToString();
        }

        private static int ToInt(string key, object value)
        {
            if (value is int)
            {
                return (int)value;
            }
            if (value is float || value is double)
            {
                // The checked cast truncates toward zero, 3.7 to 3 and -3.7 to -3, and throws
                // OverflowException when the value lies outside int's range.
                return checked((int)Convert.ToDouble(value));
            }
            // Other numbers and texts go through Convert: 5L gives 5, "42" is parsed with
            // invariant culture, and a long above int.MaxValue throws OverflowException.
            return Convert.ToInt32(CheckNumeric(key, value, "a number"), CultureInfo.InvariantCulture);
        }

        private static long ToLong(string key, object value)
        {
            if (value is long)
            {
                return (long)value;
            }
            if (value is float || value is double)
            {
                return checked((long)Convert.ToDouble(value));
            }
            return Convert.ToInt64(CheckNumeric(key, value, "a number"), CultureInfo.InvariantCulture);
        }

        private static float ToFloat(string key, object value)
        {
            // Doubles are narrowed without an overflow check; a text such as "1.5" is parsed with
            // invariant culture, and null reads 0.
            return Convert.ToSingle(CheckNumeric(key, value, "a number"), CultureInfo.InvariantCulture);
        }

        private static bool ToBool(string key, object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            string text = value as string;
            if (text != null)
            {
                // "1" and "0" are accepted as flags; any other text goes to bool.Parse, which
                // accepts true or false in any case and throws FormatException otherwise.
                if (text == "1")
                {
                    return true;
                }
                if (text == "0")
                {
                    return false;
                }
                return bool.Parse(text);
            }
            // Any non-zero number is true, e.g. 2 or -0.5; zero and a null value, which
            // CheckNumeric turns into 0, are false.
            return Convert.ToDouble(CheckNumeric(key, value, "a bool")) != 0;
        }

        private static ArrayList ToArray(string key, object value)
        {
            // Only ArrayList passes; any other value raises InvalidCastException naming the key
            // and the type held.
            ArrayList list = value as ArrayList;
            if (list == null)
            {
                throw WrongType(key, value, "an array");
            }
            return list;
        }

        /// <summary>
        /// Lets through a number or a text that the caller parses; null reads as zero.
        /// </summary>
        private static object CheckNumeric(string key, object value, string expected)
        {
            if (value == null)
            {
                // A null value becomes boxed 0, so the numeric getters read it as zero and ToBool
                // as false.
                return 0;
            }
            if (value is CommandData || value is ArrayList)
            {
                // Objects and arrays are rejected with the key named; texts pass through, and
                // Convert parses them or throws FormatException.
                throw WrongType(key, value, expected);
            }
            return value;
        }

        private static InvalidCastException WrongType(string key, object value, string expected)
        {
            string actual = value == null ? "null" : value.GetType().Name;
            // Example message: CommandData key 'pos' holds String, not an object with x and y.
            return new InvalidCastException("CommandData key '" + key + "' holds " + actual + ", not " + expected);
        }

        #endregion
    }
}
