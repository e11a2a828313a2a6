/*
 * Small helpers shared across the client: assertions, server time and timestamp conversion,
 * resource counts of the current player, and keeping a list of views in step with a list of
 * models (AdjustViewsCount, the paged list and the endless scroll).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;

public static class AppUtils
{
    private const int HugeLogChunkLength = 10000;

    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            Debug.LogError("Assertion failed: " + message);
        }
    }

    public static void AssertOnNull(object value, string message)
    {
        Assert(value != null, message);
    }

    /// <summary>
    /// Logs a long text in pieces, because the console cuts long messages.
    /// </summary>
    public static void HugeLog(string message)
    {
        if (message == null || message.Length <= HugeLogChunkLength)
        {
            Debug.Log(message);
            return;
        }
        for (int start = 0; start < message.Length; start += HugeLogChunkLength)
        {
            Debug.Log(message.Substring(start, Math.Min(HugeLogChunkLength, message.Length - start)));
        }
    }

    #region Time

    public static long serverTick
    {
        get { return AppGlobalVariables.ServerTick; }
    }

    public static DateTime localTime
    {
        get { return AppGlobalVariables.ShownTime; }
    }

    public static DateTime dateByTimestamp(long timestamp)
    {
        return AppGlobalVariables.DateByTimestamp(timestamp);
    }

    public static DateTime localDateByTimestamp(long timestamp)
    {
        return AppGlobalVariables.LocalDateByTimestamp(timestamp);
    }

    /// <summary>
    /// A duration in milliseconds as a date counted from the Unix epoch, without the display shift.
    /// </summary>
    public static DateTime dateByTimestampWithoutZone(long timestamp)
    {
        return AppGlobalVariables.DateByTimestampWihtoutZoneOffset(timestamp);
    }

    /// <summary>
    /// A duration in milliseconds as a date counted from year 1, so that its time of day and day
    /// number read as the duration.
    /// </summary>
    public static DateTime timeByTimestampWithoutZone(long timestamp)
    {
        return new DateTime().AddMilliseconds(timestamp);
    }

    #endregion

    #region Player data

    public static bool isExistCurrentUser
    {
        get { return PlayerModel.CurrPlayer != null; }
    }

    public static int entityCountByBase(long baseId, EntityType type)
    {
        return PlayerModel.CurrPlayer.EntitiesCount(type, baseId);
    }

    public static void changeEntitiesCountOnBase(long baseId, EntityType type, int count)
    {
        PlayerModel.CurrPlayer.ChangeEntitiesCount(type, count, baseId);
    }

    public static BaseInfo GetBaseInfoByIndex(long index)
    {
        foreach (BaseInfo baseInfo in BasesService.instance.AllUserBases)
        {
            if (baseInfo.index == index)
            {
                return baseInfo;
            }
        }
        return null;
    }

    /// <summary>
    /// The current player's buffs whose config name contains the text.
    /// </summary>
    public static List<Buff> getBuffsContainsName(string name)
    {
        var result = new List<Buff>();
        if (PlayerModel.CurrPlayer == null)
        {
            return result;
        }
        foreach (Buff buff in PlayerModel.CurrPlayer.Buffs.GetBuffs())
        {
            if (buff.Config != null && buff.Config.Name != null && buff.Config.Name.Contains(name))
            {
                result.Add(buff);
            }
        }
        return result;
    }

    public static List<ResourceInfo> getResourceBy(EntityType type, int quantity)
    {
        return new List<ResourceInfo> { new ResourceInfo(type, quantity) };
    }

    /// <summary>
    /// Appends one resource per entity of the container; a null list is created first.
    /// </summary>
    public static void addResourcesFromContainer(ref List<ResourceInfo> resources, EntityContainer container)
    {
        if (resources == null)
        {
            resources = new List<ResourceInfo>();
        }
        if (container == null)
        {
            return;
        }
        foreach (KeyValuePair<EntityType, int> pair in container.Quantities)
        {
            resources.Add(new ResourceInfo(pair.Key, pair.Value));
        }
    }

    /// <summary>
    /// Ids travel as numbers; the text form is parsed into a long.
    /// </summary>
    public static void setIdByCommandData(CommandData data, string key, string id)
    {
        data.SetLong(key, long.Parse(id));
    }

    public static RespawnableMode ConvertServerRespawnableModeToClient(string mode)
    {
        if (string.IsNullOrEmpty(mode))
        {
            return RespawnableMode.Both;
        }
        try
        {
            return (RespawnableMode)Enum.Parse(typeof(RespawnableMode), mode, true);
        }
        catch (ArgumentException)
        {
            Debug.LogError("Unknown respawnable mode " + mode);
            return RespawnableMode.Both;
        }
    }

    /// <summary>
    /// Forgets who is logged in: the login, e-mail and client id of the session.
    /// </summary>
    public static void ClearUserData()
    {
        AppGlobalVariables.CurrentLogin = null;
        AppGlobalVariables.CurrentUserEmail = null;
        AppGlobalVariables.ClientId = null;
    }

    /// <summary>
    /// Forgets how the player signed in, so the next login chooses again.
    /// </summary>
    public static void logout()
    {
        AppGlobalVariables.authType = AuthType.UNKNOWN;
        AppGlobalVariables.AuthTokenSteam = null;
        AppGlobalVariables.AuthTokenEvvitra = null;
    }

    #endregion

    #region Misc

    public static int ContainsCount<T>(IEnumerable<T> items, T value)
    {
        int count = 0;
        foreach (T item in items)
        {
            if (EqualityComparer<T>.Default.Equals(item, value))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// "RRGGBB", as NGUI colour codes in texts expect.
    /// </summary>
    public static string ColorToHex(Color color)
    {
        return string.Format("{0:X2}{1:X2}{2:X2}",
            Mathf.RoundToInt(Mathf.Clamp01(color.r) * 255f),
            Mathf.RoundToInt(Mathf.Clamp01(color.g) * 255f),
            Mathf.RoundToInt(Mathf.Clamp01(color.b) * 255f));
    }

    /// <summary>
    /// Scales the sprite evenly so that it fits into maxX by maxY.
    /// </summary>
    public static void AdjustSpriteToMaxSize(UISprite sprite, float maxX, float maxY)
    {
        Vector3 scale = sprite.transform.localScale;
        if (scale.x <= 0f || scale.y <= 0f)
        {
            return;
        }
        float factor = Mathf.Min(maxX / scale.x, maxY / scale.y);
        sprite.transform.localScale = new Vector3(scale.x * factor, scale.y * factor, scale.z);
    }

    /// <summary>
    /// Anchors that placed themselves once are enabled again, so they follow the current screen.
    /// </summary>
    public static void StartFixingNGUIAnchors(Transform root)
    {
        foreach (UIAnchor anchor in root.GetComponentsInChildren<UIAnchor>(true))
        {
            anchor.enabled = true;
        }
    }

    #endregion

    #region Views

    /// <summary>
    /// Makes the list hold exactly count views: missing ones are made from the prefab under the
    /// parent and shown (callers hide the prefab, their template), extra ones destroyed from the end.
    /// Views are named by their index plus sortingOffset, so that a table sorting its children by
    /// name keeps them in order. With enable every kept view is activated. Views destroyed meanwhile
    /// (a dragged item destroys itself on its drop) are dropped from the list and made anew.
    /// </summary>
    public static void AdjustViewsCount<T>(List<T> views, GameObject parent, T prefab, int count, bool enable = false, int sortingOffset = 0) where T : Component
    {
        views.RemoveAll(view => view == null);
        count = Math.Max(0, count);
        while (views.Count > count)
        {
            T last = views[views.Count - 1];
            views.RemoveAt(views.Count - 1);
            if (last != null)
            {
                last.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(last.gameObject);
            }
        }
        while (views.Count < count)
        {
            GameObject instance = NGUITools.AddChild(parent, prefab.gameObject);
            instance.SetActive(true);
            views.Add(instance.GetComponent<T>());
        }
        for (int i = 0; i < views.Count; i++)
        {
            views[i].gameObject.name = (i + sortingOffset).ToString("D3");
            if (enable)
            {
                views[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows the page of items: view i gets index page * pageSize + i.
    /// </summary>
    public static void ShowItemsPagedList<T>(int page, int pageSize, int itemsCount, List<T> shownItems, T prefab, Component table, Action<int, T> show) where T : Component
    {
        int first = Math.Max(0, page * pageSize);
        int count = Mathf.Clamp(itemsCount - first, 0, pageSize);
        AdjustViewsCount(shownItems, table.gameObject, prefab, count, true);
        for (int i = 0; i < count; i++)
        {
            show(first + i, shownItems[i]);
        }
        MonoBehaviourInstance.RepositionAfterSmallDelay(table as IRepositionable);
    }

    /// <summary>
    /// Fills the views of an endless list: at most pageSize views show the models from offset on.
    /// The offset is kept inside the list, or set to 0 (and the panel moved to its start) with
    /// forceScrollToZero. startHlp and endHlp, when given, show whether models lie before and
    /// after the shown ones.
    /// </summary>
    public static void UpdateEndlessScrollItems<TModel, TView>(IList<TModel> models, List<TView> views, Action<TModel, TView> setView,
        TView prefab, UIDraggablePanel panel, Component parent, ref int offset, int pageSize, bool forceScrollToZero = false,
        UISprite startHlp = null, UISprite endHlp = null) where TView : Component
    {
        if (forceScrollToZero)
        {
            offset = 0;
            if (panel != null)
            {
                panel.ResetPosition();
            }
        }
        offset = Mathf.Clamp(offset, 0, Math.Max(0, models.Count - pageSize));
        int count = Math.Min(pageSize, models.Count - offset);

        AdjustViewsCount(views, parent.gameObject, prefab, count, true, offset);
        for (int i = 0; i < count; i++)
        {
            setView(models[offset + i], views[i]);
        }

        if (startHlp != null)
        {
            startHlp.gameObject.SetActive(offset > 0);
        }
        if (endHlp != null)
        {
            endHlp.gameObject.SetActive(offset + count < models.Count);
        }
        MonoBehaviourInstance.RepositionAfterSmallDelay(parent as IRepositionable);
    }

    /// <summary>
    /// Called every frame: refills the views when the number of models no longer matches them,
    /// or always with forceUpdate.
    /// </summary>
    public static void UpdateEndlessScroll<TModel, TView>(IList<TModel> models, List<TView> views, Action<TModel, TView> setView,
        TView prefab, UIDraggablePanel panel, Component parent, ref int offset, int pageSize, bool forceScrollToZero = false,
        bool forceUpdate = false) where TView : Component
    {
        int expected = Math.Min(pageSize, Math.Max(0, models.Count - offset));
        if (!forceUpdate && views.Count == expected && (offset == 0 || offset + pageSize <= models.Count))
        {
            return;
        }
        UpdateEndlessScrollItems(models, views, setView, prefab, panel, parent, ref offset, pageSize, forceScrollToZero);
    }

    #endregion
}
