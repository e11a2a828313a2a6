/*
 * Extension methods that collect every component of type T on an object and on all its
 * descendants, depth-first with each parent before its children, and return them as an array.
 */
using UnityEngine;

using System.Collections.Generic;

//bind to extension methods
static public class GetChildren
{
	private static void ProcessChild<T>(Transform aObj, ref List<T> aList) where T : Component
	{
		var component = aObj.GetComponent<T>();
		if (component != null)
			aList.Add(component);

		// Enumerating a Transform yields its direct children, and the recursion reaches the deeper
		// levels.
		foreach (Transform child in aObj)
		{
			ProcessChild(child, ref aList);
		}
	}

	static public T[] GetAllChilds<T>(this Transform aObj) where T : Component
	{
		var result = new List<T>();
		ProcessChild(aObj, ref result);
		return result.ToArray();
	}

	static public T[] GetAllChilds<T>(this GameObject aObj) where T : Component
	{
		var result = new List<T>();
		ProcessChild(aObj.transform, ref result);
		return result.ToArray();
	}
}
