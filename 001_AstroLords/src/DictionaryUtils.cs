/*
 * Conversions from dictionaries to lists.
 */
using System.Collections.Generic;

public static class DictionaryUtils
{
    public static List<TValue> convertToList<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
    {
        return new List<TValue>(dictionary.Values);
    }

    /// <summary>
    /// The values as a list of their base type.
    /// </summary>
    public static List<TResult> convertFromDictToList<TValue, TResult>(IEnumerable<TValue> values) where TValue : TResult
    {
        var result = new List<TResult>();
        foreach (TValue value in values)
        {
            result.Add(value);
        }
        return result;
    }
}
