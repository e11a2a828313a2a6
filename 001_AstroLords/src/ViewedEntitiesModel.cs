/*
 * Holds, for each entity type, the set of ids the player has viewed. A Saved flag goes false
 * whenever a set actually changes and true once the controller has sent the data. Observers are
 * notified after every set or remove call, whether anything changed or not.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;

public class ViewedEntitiesModel : Observable
{
	public enum ViewedEntityType
	{
		Replay,
		GameEvent
	}

	public static ViewedEntitiesModel Instance { get; private set; }

	Dictionary<ViewedEntityType, HashSet<string>> _viewedEntities;

	/// <summary>
	/// Leaves the dictionary null; Init with a dictionary must follow before categories are read or
	/// ids added, while IsEntityViewed already returns false.
	/// </summary>
	public static void Init()
	{
		Instance = new ViewedEntitiesModel();
		Instance.Saved = true;
	}

	public static void Init(Dictionary<ViewedEntityType, HashSet<string>> viewedEntities)
	{
		Instance.SetViewedEntities(viewedEntities);
	}

	void SetViewedEntities(Dictionary<ViewedEntityType, HashSet<string>> viewedEntities)
	{
		Saved = true;
		// Keeps the given dictionary itself, so later edits through this model change that same
		// object.
		_viewedEntities = viewedEntities;
		NotifyObservers();
	}

	public IEnumerable<ViewedEntityType> GetExistingCategories()
	{
		return _viewedEntities.Keys;
	}

	public IEnumerable<string> GetViewedEntities(ViewedEntityType type)
	{
		// A missing type yields an empty list without adding a key.
		if (!_viewedEntities.ContainsKey(type)) return new List<string>();

		return _viewedEntities[type];
	}

	public bool Saved
	{
		get;
		private set;
	}

	public void OnSaved()
	{
		Saved = true;
	}

	public bool IsEntityViewed(ViewedEntityType entityType, string id)
	{
		if (_viewedEntities == null || !_viewedEntities.ContainsKey(entityType)) return false;

		return _viewedEntities[entityType].Contains(id);
	}

	public void SetEntityViewed(ViewedEntityType type, string id)
	{
		SetEntityViewed(type, new List<string>{id});
	}
	public void SetEntityViewed(ViewedEntityType type, List<string> ids)
	{
		if (!_viewedEntities.ContainsKey(type)) _viewedEntities.Add(type, new HashSet<string>());

		foreach (string id in ids)
		{
			// Duplicates are skipped and do not clear Saved.
			if (_viewedEntities[type].Contains(id)) continue;

			_viewedEntities[type].Add(id);
			Saved = false;
		}

		NotifyObservers();
	}

	public void RemoveEntitiesViewed(ViewedEntityType type, string id)
	{
		RemoveEntitiesViewed(type, new List<string> { id });
	}

	public void RemoveEntitiesViewed(ViewedEntityType type, List<string> ids)
	{
		if (!_viewedEntities.ContainsKey(type)) return;

		foreach (string id in ids)
		{
			if (!_viewedEntities[type].Contains(id)) continue;

			_viewedEntities[type].Remove(id);
			Saved = false;
		}

		NotifyObservers();
	}
}
