/*
 * Holds the missions screen state: the full list, the filter flags, the filtered list, the current
 * page slice, the statistics and the paging numbers. The controller fills these, while the page
 * setter derives maxPages from filterMissions.
 */
using AstroLords;
using AstroLords.Configs;
using AstroLords.Domain.Missions;
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MissionModel : IBindable, IModelBindable, IDealloc
{
    [SerializeField]
    private List<MissionInfo> _missions;
    [Bindable]
    public virtual List<MissionInfo> missions
    {
        get { return _missions; }
        set { _missions = value; }
    }
    [SerializeField]
    private FilterMissionFlags _filterMissionFlag = FilterMissionFlags.All;
    [Bindable]
    public virtual FilterMissionFlags filterMissionFlag
    {
        get { return _filterMissionFlag; }
        set { _filterMissionFlag = value; }
    }
    public List<MissionInfo> filterMissions { get; set; }

    [SerializeField]
    private List<MissionInfo> _pageMissions;
    [Bindable]
    public virtual List<MissionInfo> pageMissions
    {
        get { return _pageMissions; }
        set { _pageMissions = value; }
    }

    [Bindable]
    public virtual MissionsStatistics statistics { get; set; }

    private int _page = 1;
    [Bindable]
    public virtual int page
    {
        get { return _page; }
        set
        {
            // Until filterMissions is set, assignments are ignored and the page stays 1.
            if (filterMissions == null)
            {
                return;
            }
            // With 23 filtered missions and 10 per page, this gives 3. With no missions it gives
            // 0.
            _maxPages = Mathf.CeilToInt((float)filterMissions.Count / (float)ConfigController.Instance.getConfig<MissionConfig>().maxItemsInPage);
            _page = Mathf.Clamp(value, 1, _maxPages);
        }
    }
    private int _maxPages;
    [Bindable]
    public virtual int maxPages
    {
        // Raises a stored 0 to 1, so an empty list still reports one page.
        get { return Mathf.Clamp(_maxPages, 1, _maxPages); }
        set { _maxPages = value; }
    }
    public int maxStorage
    { 
        get { return MissionConfig.Instance.missionStorageLimit; } 
    }


    public void Dealloc()
    {
    }
}
