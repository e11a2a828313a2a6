/*
 * The model of the Oort cloud screen: the players whose bases it shows (relationshipMap, by user
 * name), the chosen filter, the selected base, its radar and sector, and the espionage figures
 * of the selected base. The latest instance is OortModel.Instance.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.UI;

[Serializable]
public class OortModel : IBindable, IModelBindable, IDealloc
{
    public readonly BindingProperty<DiplomacyBaseInfo> currentBaseProperty;

    private Dictionary<string, DiplomacyRelationInfo> _relationshipMap = new Dictionary<string, DiplomacyRelationInfo>();
    private FilterOortBasesFlags _filterFlag = FilterOortBasesFlags.All;
    private List<DiplomacyBaseInfo> _allBasesWithMySpies;
    private RadarInfo _currentRadar;
    private RadarSectorInfo _selectedSector;
    private EspionageBaseStatistics _espionageStatistics = new EspionageBaseStatistics();
    private DiplomacyBaseInfo _currentBase;

    public static OortModel Instance { get; private set; }

    public OortModel()
    {
        Instance = this;
        currentBaseProperty = new BindingProperty<DiplomacyBaseInfo>(
            delegate
            { return this.currentBase; },
            delegate(DiplomacyBaseInfo value)
            { this.currentBase = value; });
        startSelectedBaseInfo = new StartSelectedBaseInfo();
    }

    public void Dealloc()
    {
        _relationshipMap.Clear();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    #region Relationships

    public Dictionary<string, DiplomacyRelationInfo> relationshipMap
    {
        get { return _relationshipMap; }
    }

    public void AddRelationship(string userName, DiplomacyRelationInfo relation)
    {
        _relationshipMap[userName] = relation;
    }

    public void RemoveRelationship(string userName)
    {
        _relationshipMap.Remove(userName);
    }

    public void ClearRelationships()
    {
        _relationshipMap.Clear();
    }

    #endregion

    [Bindable]
    public virtual FilterOortBasesFlags filterFlag
    {
        get { return _filterFlag; }
        set { _filterFlag = value; }
    }

    [Bindable]
    public virtual DiplomacyBaseInfo currentBase
    {
        get { return _currentBase; }
        set { _currentBase = value; }
    }

    [Bindable]
    public virtual List<DiplomacyBaseInfo> allBasesWithMySpies
    {
        get { return _allBasesWithMySpies; }
        set { _allBasesWithMySpies = value; }
    }

    [Bindable]
    public virtual RadarInfo currentRadar
    {
        get { return _currentRadar; }
        set { _currentRadar = value; }
    }

    [Bindable]
    public virtual RadarSectorInfo selectedSector
    {
        get { return _selectedSector; }
        set { _selectedSector = value; }
    }

    [Bindable]
    public virtual EspionageBaseStatistics espionageStatistics
    {
        get { return _espionageStatistics; }
        set { _espionageStatistics = value; }
    }

    /// <summary>
    /// The base, and its sector, to show when the screen opens, as a mission result asks.
    /// </summary>
    public StartSelectedBaseInfo startSelectedBaseInfo { get; set; }

    /// <summary>
    /// Whether the player's bases are still in the player's own cloud.
    /// </summary>
    public bool isOwnNube { get; set; }

    public int allMyBasesCount { get; set; }

    public BaseLocationInfo zoomedLocationInfo { get; set; }

    public float configMaxSpeed { get; set; }

    public float configOortUpdateTimeInSeconds { get; set; }

    public float lastUpdatingTime { get; set; }
}
