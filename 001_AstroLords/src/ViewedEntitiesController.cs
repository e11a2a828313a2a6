/*
 * Keeps the viewed-entity model in line with what still exists and periodically stores it on the
 * server by sending it as an internal mail. Init must run first. Update sends only when the model
 * holds unsaved changes and the interval has passed, and it marks the model saved after sending.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;

public class ViewedEntitiesController : MonoBehaviour
{
	/// <summary>
	/// Compared against AppGlobalVariables.ServerTick, so sends are at least this many ticks apart.
	/// </summary>
	const long SavingInterval = 5000;

	static long _lastSavingTime;

	public static void Init()
	{
		ViewedEntitiesModel.Init();
	}

	public static void OnLogin()
	{

	}

	public static void SetExistingEntities(ViewedEntitiesModel.ViewedEntityType type, IEnumerable<string> existingEntities)
	{
		List<string> forRemoving = new List<string>();

		// Ids are gathered first and removed afterwards, since removing from the set while
		// enumerating it would break the enumeration; existingEntities is enumerated once per
		// viewed id.
		foreach (string id in ViewedEntitiesModel.Instance.GetViewedEntities(type))
		{
			bool exist = false;
			foreach (string existingId in existingEntities)
			{
				if (existingId == id)
				{
					exist = true;
					break;
				}
			}
			if (!exist) forRemoving.Add(id);
		}

		if (forRemoving.Count > 0) ViewedEntitiesModel.Instance.RemoveEntitiesViewed(type, forRemoving);
	}

	public static void SetEntityViewed(ViewedEntitiesModel.ViewedEntityType type, string id)
	{
		ViewedEntitiesModel.Instance.SetEntityViewed(type, id);
	}

	public static void Update()
	{
		if (ViewedEntitiesModel.Instance.Saved) return;

		if (_lastSavingTime + SavingInterval > AppGlobalVariables.ServerTick) return;
		//Время не пришло, подождём

		StringBuilder sb = new StringBuilder("%ViewedEntities%");
		// Builds text such as %ViewedEntities%Replay;r1;r2|GameEvent;e1, leaving out categories
		// that hold no ids.
		bool firstCategory = true;
		foreach (ViewedEntitiesModel.ViewedEntityType category in ViewedEntitiesModel.Instance.GetExistingCategories())
		{
			bool first = true;
			string viewedEntitiesString = string.Empty;
			foreach (string viewedEntity in ViewedEntitiesModel.Instance.GetViewedEntities(category))
			{
				if (first) viewedEntitiesString = category.ToString();
				viewedEntitiesString += ";";
				viewedEntitiesString += viewedEntity;
				first = false;
			}
			
			if (!string.IsNullOrEmpty(viewedEntitiesString))
			{
				if (!firstCategory) sb.Append("|");
				sb.Append(viewedEntitiesString);
				firstCategory = false;
			}
		}

		CommandData data = new CommandData(ServerCommand.InternalMailSend);
		data.SetString("interactingUserName", "ADMINISTRATION");
		data.SetString("theme", "Theme");
		data.SetString("text", sb.ToString());
		data.SetBool("copyToClan", false);

		NetworkCommandsProcessor.SendToServer(data);

		_lastSavingTime = AppGlobalVariables.ServerTick;
		ViewedEntitiesModel.Instance.OnSaved();
	}
}
