/*
 * Builds domain objects from nested command data. A type is made through its constructor taking
 * CommandData when it has one; otherwise through its parameterless constructor, then filled by
 * ApplyCommandData when it is an ICommandAdapter, or else by the CommandDeserializable fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using AstroLords.Commands;

namespace Astrolords.Datatypes
{
    public static class CommandDataUtils
    {
        private const BindingFlags ConstructorFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Null when the key is absent or holds null.
        /// </summary>
        public static T getTypeOrNull<T>(CommandData data, string key) where T : class
        {
            CommandData value = data.ContainsKey(key) ? data.GetCommandData(key) : null;
            return value == null ? null : createFromCommandData<T>(value);
        }

        /// <summary>
        /// One element for each object in the array under the key; an absent or null array gives
        /// an empty list.
        /// </summary>
        public static List<T> convertArrayToList<T>(CommandData data, string key) where T : class
        {
            List<T> result = new List<T>();
            ArrayList array = data.GetArray(key, null);
            if (array == null)
            {
                return result;
            }
            foreach (object item in array)
            {
                CommandData itemData = item as CommandData;
                if (itemData == null)
                {
                    throw new InvalidCastException("Element of '" + key + "' is not an object: " + item);
                }
                result.Add(createFromCommandData<T>(itemData));
            }
            return result;
        }

        private static T createFromCommandData<T>(CommandData data) where T : class
        {
            Type type = typeof(T);
            ConstructorInfo fromData = type.GetConstructor(ConstructorFlags, null, new[] { typeof(CommandData) }, null);
            if (fromData != null)
            {
                return (T)invoke(fromData, new object[] { data });
            }
            ConstructorInfo empty = type.GetConstructor(ConstructorFlags, null, Type.EmptyTypes, null);
            if (empty == null)
            {
                throw new MissingMethodException(type + " has neither a CommandData nor a parameterless constructor");
            }
            T result = (T)invoke(empty, new object[0]);
            ICommandAdapter adapter = result as ICommandAdapter;
            if (adapter != null)
            {
                adapter.ApplyCommandData(data);
            }
            else
            {
                CommandDeserializer.Deserialize(result, data);
            }
            return result;
        }

        private static object invoke(ConstructorInfo constructor, object[] arguments)
        {
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException exception)
            {
                throw exception.InnerException;
            }
        }
    }
}
