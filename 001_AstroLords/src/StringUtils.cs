/*
 * Static string helpers for repeating, splitting, joining, trimming and replacing text, each
 * working only on its own arguments with no shared state.
 */
using System.Collections.Generic;
using UnityEngine;

public class StringUtils
{
	public static string cloneChar(string litera, int counts)
	{
		string result = "";

		for (int i = 0; i < counts; i++)
		{
			result += litera;
		}

		return result;
	}

	public static string[] splitStringByCommas(string strValue)
	{
		if (strValue == null)
			return null;

		// Only a comma followed by exactly one space is collapsed, so "a,  b" gives "a" and " b".
		strValue = strValue.Replace(", ", ",");
		return strValue.Split(',');
	}

	public static string keyByParams(params object[] objects)
	{
		// Builds numbered slots joined by underscores, so ("unit", 7, true) yields "unit_7_True";
		// with no arguments the {0} slot has nothing to fill and string.Format throws.
		string format = "{0}";
		for (int i = 1; i < objects.Length; i++)
		{
			format += "_{" + i + "}";
		}

		return string.Format(format, objects);
	}

	public static string removeFirstStringIfStart(string source, string strValue)
	{
		return source.StartsWith(strValue) ? source.Substring(strValue.Length) : source;
	}

	public static string removeRangeBetween(string source, string start, string end)
	{
		// Collects each text that follows a start marker and comes before the next end marker,
		// then deletes every start+text+end occurrence: "a[x]b[y]c" with [ and ] gives "abc".
		List<string> segments = new List<string>();
		string[] s1 = source.Split(new[] { start }, System.StringSplitOptions.None);
		foreach (string s in s1)
		{
			var s2 = s.Split(new[] { end }, System.StringSplitOptions.None);
			if (s2.Length > 1)
				segments.Add(s2[0]);
		}

		string retVal = source;
		foreach (string segment in segments)
		{
			retVal = retVal.Replace(start + segment + end, string.Empty);
		}
		return retVal;
	}

	public static string replaceFirst(string source, string oldValue, string newValue)
	{
		if (string.IsNullOrEmpty(oldValue))
			return source;
		int index = source.IndexOf(oldValue);
		if (index < 0) return source;
		string result = source.Remove(index, oldValue.Length);
		return result.Insert(index, newValue);
	}

	public static string replaceLast(string source, string oldValue, string newValue)
	{
		if (string.IsNullOrEmpty(oldValue))
			return source;
		int num = source.LastIndexOf(oldValue);
		if (num < 0) return source;
		return source.Remove(num, oldValue.Length).Insert(num, newValue);
	}

	public static string signByValue(int value)
	{
		// Zero counts as positive; negatives get no sign here because their own formatting
		// supplies the minus.
		return value >= 0 ? "+" : string.Empty;
	}

	public static string signByValue(float value)
	{
		return value >= 0 ? "+" : string.Empty;
	}

	public static string cutStringByMaxChars(string strValue, int maxChars, bool includeDotsToCharsLeft = true)
	{
		if (string.IsNullOrEmpty(strValue) || strValue.Length <= maxChars)
			return strValue;

		// With dots counted, "Hello world" and 8 give "Hello...", 8 characters in all; otherwise
		// the three dots come on top of maxChars.
		if (!includeDotsToCharsLeft)
			return strValue.Substring(0, maxChars) + "...";
		return strValue.Substring(0, maxChars - 3) + "...";
	}

	public static string joinStringByCommas(string[] strings)
	{
		if (strings == null)
			return null;

		return string.Join(", ", strings);
	}

	public static string removeFirstStringBySeparator(string result, string separator)
	{
		if (result == null)
			return result;

		// Splits on the separator's first character only and rejoins with the whole separator,
		// dropping the first piece: "a,b,c" gives "b,c".
		List<string> strings = new List<string>(result.Split(separator.ToCharArray()[0]));
		if (strings.Count == 0)
			return result;

		strings.RemoveAt(0);
		return string.Join(separator, strings.ToArray());
	}

	public static string upperCaseFirstLetter(string name)
	{
		if (string.IsNullOrEmpty(name))
			return name;
		return name = name.Remove(1).ToUpper() + name.Remove(0, 1);
	}

	public static string lowerCaseFirstLetter(string name)
	{
		if (string.IsNullOrEmpty(name))
			return name;
		return name = name.Remove(1).ToLower() + name.Remove(0, 1);
	}
}
