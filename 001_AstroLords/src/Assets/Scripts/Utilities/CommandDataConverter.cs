/*
 * Parses JSON text into CommandData. Objects become CommandData, arrays ArrayList, whole numbers
 * int when they fit and long otherwise, other numbers double. Text that is not one JSON object
 * is logged with the caller's description and gives null.
 */
using System;
using System.Collections;
using Astrolords.Datatypes;
using LitJson;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public static class CommandDataConverter
    {
        /// <summary>
        /// Longest prefix of bad JSON text put in the error log; a 1500-character text is logged as
        /// its first 1000 characters followed by "...".
        /// </summary>
        private const int LoggedTextLength = 1000;

        /// <summary>
        /// The description only labels the log message; every failure returns null instead of
        /// throwing, so callers must check the result.
        /// </summary>
        public static CommandData FromJsonStringToCommandData(string json, string description)
        {
            if (string.IsNullOrEmpty(json))
            {
                Debug.LogError("Error " + description + ": empty JSON text");
                return null;
            }
            try
            {
                JsonReader reader = new JsonReader(json);
                // The first token has to open an object, so a top-level array or a bare value such
                // as 5 is rejected here.
                if (!reader.Read() || reader.Token != JsonToken.ObjectStart)
                {
                    throw new JsonException("JSON text does not start with an object");
                }
                CommandData data = ReadObject(reader);
                // Reading on past the closing brace makes any further token an error, so text like
                // {}{} fails instead of the second object being ignored.
                while (reader.Read())
                {
                    if (!reader.EndOfJson)
                    {
                        throw new JsonException("Unexpected text after the JSON object");
                    }
                }
                return data;
            }
            catch (Exception exception)
            {
                // json cannot be null here, since null or empty text has already returned above.
                string text = json.Length > LoggedTextLength ? json.Substring(0, LoggedTextLength) + "..." : json;
                Debug.LogError("Error " + description + ": " + exception.Message + "\nJSON=" + text);
                return null;
            }
        }

        private static CommandData ReadObject(JsonReader reader)
        {
            CommandData data = new CommandData();
            while (true)
            {
                // Each pass reads either a key or the closing brace; ReadValue consumes a value up
                // to its own end, so the next token read here is the following key.
                Next(reader);
                if (reader.Token == JsonToken.ObjectEnd)
                {
                    return data;
                }
                string key = (string)reader.Value;
                Next(reader);
                // Nested objects and arrays recurse from here, to any depth.
                object value = ReadValue(reader);
                data.SetRawValue(key, value);
            }
        }

        private static ArrayList ReadArray(JsonReader reader)
        {
            ArrayList list = new ArrayList();
            while (true)
            {
                // Same pattern as ReadObject without a key: each pass reads either the closing
                // bracket or the start of the next element.
                Next(reader);
                if (reader.Token == JsonToken.ArrayEnd)
                {
                    return list;
                }
                list.Add(ReadValue(reader));
            }
        }

        private static object ReadValue(JsonReader reader)
        {
            switch (reader.Token)
            {
                case JsonToken.ObjectStart:
                    return ReadObject(reader);
                case JsonToken.ArrayStart:
                    return ReadArray(reader);
                case JsonToken.Int:
                case JsonToken.Long:
                case JsonToken.Double:
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                case JsonToken.Null:
                    return null;
                default:
                    // Any other token where a value is expected ends parsing through the catch in
                    // FromJsonStringToCommandData, which logs it and returns null.
                    throw new JsonException("Unexpected JSON token " + reader.Token);
            }
        }

        private static void Next(JsonReader reader)
        {
            // Text cut off inside an object or array becomes an exception here, so the readers
            // never act on a token left over from the previous read.
            if (!reader.Read())
            {
                throw new JsonException("JSON text ends too early");
            }
        }
    }
}
