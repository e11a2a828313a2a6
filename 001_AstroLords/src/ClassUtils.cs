/*
 * Reflection helpers: creating instances by type, interface checks, and reading values through
 * chains of field or property names. Instantiate clones engine objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class ClassUtils
{
    private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static T createInstance<T>()
    {
        return Activator.CreateInstance<T>();
    }

    /// <summary>
    /// Runs the constructor matching the arguments; a null argument matches any reference type.
    /// </summary>
    public static object createInstance(Type type, params object[] args)
    {
        return Activator.CreateInstance(type, args);
    }

    public static bool isImplementInterface<T>(object obj)
    {
        return obj != null && typeof(T).IsAssignableFrom(obj.GetType());
    }

    /// <summary>
    /// performanceApproved marks a clone the caller knows to be costly and accepted.
    /// </summary>
    public static UnityEngine.Object Instantiate(UnityEngine.Object original, bool performanceApproved = false)
    {
        return UnityEngine.Object.Instantiate(original);
    }

    public static UnityEngine.Object Instantiate(UnityEngine.Object original, Vector3 position, Quaternion rotation, bool performanceApproved = false)
    {
        return UnityEngine.Object.Instantiate(original, position, rotation);
    }

    /// <summary>
    /// The value of the public or private field or property of that name, or null when the object
    /// has none.
    /// </summary>
    public static object getValueByObjectAndFieldName(object obj, string name)
    {
        if (obj == null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        Type type = obj.GetType();
        PropertyInfo property = type.GetProperty(name, MemberFlags);
        if (property != null && property.GetIndexParameters().Length == 0)
        {
            return property.GetValue(obj, null);
        }
        FieldInfo field = type.GetField(name, MemberFlags);
        return field != null ? field.GetValue(obj) : null;
    }

    private static bool hasFieldOrProperty(object obj, string name)
    {
        Type type = obj.GetType();
        return type.GetProperty(name, MemberFlags) != null || type.GetField(name, MemberFlags) != null;
    }

    /// <summary>
    /// Whether each name of the chain names a field or property of the value the previous names
    /// led to.
    /// </summary>
    public static bool isExistFieldsOrPropertiesByKey(IList<string> keys, object data)
    {
        object current = data;
        foreach (string key in keys)
        {
            if (current == null || !hasFieldOrProperty(current, key))
            {
                return false;
            }
            current = getValueByObjectAndFieldName(current, key);
        }
        return true;
    }

    /// <summary>
    /// Follows the chain of field or property names from data; default(T) when a link is missing.
    /// </summary>
    public static T getValueByKeys<T>(object data, IList<string> keys)
    {
        object current = data;
        foreach (string key in keys)
        {
            current = getValueByObjectAndFieldName(current, key);
            if (current == null)
            {
                return default(T);
            }
        }
        if (current is T)
        {
            return (T)current;
        }
        return (T)Convert.ChangeType(current, typeof(T));
    }

    /// <summary>
    /// The chain given as dot-separated names, for example "model.capacity".
    /// </summary>
    public static T getValueByKeys<T>(object data, string keys)
    {
        return getValueByKeys<T>(data, keys.Split('.'));
    }
}
