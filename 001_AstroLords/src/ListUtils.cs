/*
 * Conversions and sorting for lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class ListUtils
{
    public static List<T> convertArrayListToList<T>(IEnumerable list)
    {
        return convertListTo<T>(list);
    }

    /// <summary>
    /// Casts every item of the source to T.
    /// </summary>
    public static List<T> convertListTo<T>(IEnumerable source)
    {
        var result = new List<T>();
        if (source == null)
        {
            return result;
        }
        foreach (object item in source)
        {
            result.Add((T)item);
        }
        return result;
    }

    /// <summary>
    /// A new list ordered by the key, greatest first; items with equal keys keep their order.
    /// </summary>
    public static List<T> sortByDesc<T>(List<T> list, Func<T, Enum> key)
    {
        var indexed = new List<KeyValuePair<int, T>>();
        for (int i = 0; i < list.Count; i++)
        {
            indexed.Add(new KeyValuePair<int, T>(i, list[i]));
        }
        indexed.Sort((a, b) =>
        {
            int byKey = key(b.Value).CompareTo(key(a.Value));
            return byKey != 0 ? byKey : a.Key.CompareTo(b.Key);
        });
        var result = new List<T>(list.Count);
        foreach (var pair in indexed)
        {
            result.Add(pair.Value);
        }
        return result;
    }
}
