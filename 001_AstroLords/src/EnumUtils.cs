/*
 * Typed wrappers around System.Enum.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Typed wrappers over System.Enum: from a number, from a name ignoring case, to a name, and to a
/// list of all values.
/// </summary>
public static class EnumUtils
{
    public static T parse<T>(int value)
    {
        // A number with no matching member still converts, without an error.
        return (T)Enum.ToObject(typeof(T), value);
    }

    public static T parse<T>(string name)
    {
        return (T)Enum.Parse(typeof(T), name, true);
    }

    public static string getName<T>(T value)
    {
        return Enum.GetName(typeof(T), value);
    }

    public static string getName(Enum value)
    {
        return Enum.GetName(value.GetType(), value);
    }

    public static List<T> getValues<T>()
    {
        return new List<T>((T[])Enum.GetValues(typeof(T)));
    }
}
