/*
 * Conversions and sorting for arrays.
 */
using System;
using System.Collections;

public static class ArrayUtils
{
    /// <summary>
    /// Numbers are converted to T, whatever numeric type the list holds them in.
    /// </summary>
    public static T[] convertArrayListTo<T>(ArrayList list)
    {
        var result = new T[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            object item = list[i];
            result[i] = item is T ? (T)item : (T)Convert.ChangeType(item, typeof(T));
        }
        return result;
    }

    /// <summary>
    /// A new array ordered by the text key, ordinal comparison.
    /// </summary>
    public static T[] sortByString<T>(T[] array, Func<T, string> key)
    {
        var result = (T[])array.Clone();
        Array.Sort(result, (a, b) => string.CompareOrdinal(key(a), key(b)));
        return result;
    }
}
