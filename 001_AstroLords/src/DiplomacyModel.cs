/*
 * A bindable model behind the diplomacy screen. It stores the spy count and the lists of
 * aggressions, wars, unions, union offers, bases and conflicts copied in by the controller. The
 * other properties are computed on every read from config, buffs, science, the diplomacy service
 * and the shown player's missions. Their setters are empty, so a write has no effect on the value.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;

[System.Serializable]
public class DiplomacyModel : IBindable, IModelBindable, IDealloc
{
    [SerializeField]
    private int _spies;

    private List<AgressionInfo> _agressions = new List<AgressionInfo>();
    private List<WarInfo> _wars = new List<WarInfo>();
    private List<UnionInfo> _unions = new List<UnionInfo>();
    private List<UnionOfferInfo> _unionOffers = new List<UnionOfferInfo>();
    private List<ExtendedBaseInfo> _bases = new List<ExtendedBaseInfo>();
    private List<WarInfo> _conflicts = new List<WarInfo>();

	
	/// <summary>
	/// Releases the aggression, war, union, base and conflict lists.
	/// </summary>
	public void Dealloc()
	{
        _agressions = null;
        _wars = null;
        _unions = null;
        _bases = null;
        _conflicts = null;
	}
	
	
	
	// DYNAMIC PROPERTIES
	
	
	[Bindable]
	virtual public DiplomacyConfig config { get; set; }
	
	[Bindable]
	virtual public MissionsStatistics statistics { get; set; }
	
	[Bindable]
	virtual public int spies
    {
        get
        {
            return _spies;
        }
        set
        {
            _spies = value;
        }
    }

    [Bindable]
    virtual public List<AgressionInfo> agressions
    {
        get
        {
            return _agressions;
        }
        set
        {
            _agressions = value;
        }
    }

    [Bindable]
    virtual public List<WarInfo> wars
    {
        get
        {
            return _wars;
        }
        set
        {
            _wars = value;
        }
    }

    [Bindable]
    virtual public List<UnionInfo> unions
    {
        get
        {
            return _unions;
        }
        set
        {
            _unions = value;
        }
    }

    [Bindable]
    virtual public List<UnionOfferInfo> unionOffers
    {
        get
        {
            return _unionOffers;
        }
        set
        {
            _unionOffers = value;
        }
    }

    [Bindable]
    virtual public List<ExtendedBaseInfo> bases
    {
        get
        {
            return _bases;
        }
        set
        {
            _bases = value;
        }
    }

    [Bindable]
    virtual public List<WarInfo> conflicts
    {
        get
        {
            return _conflicts;
        }
        set
        {
            _conflicts = value;
        }
    }

    /// <summary>
    /// Builds a temporary buffable value from the config limit for the current player, reads the
    /// buffed result and destroys the buffable before returning.
    /// </summary>
    [Bindable]
    virtual public int warSlotsLimit { get { var buffable = new BuffableInt(config.warSlotsLimit, "DIPLOMACY/WAR_SLOT_LIMIT", BaseView2.ShownPlayer.Id, new PredicatesCollection());
            int value = buffable.Value;
            buffable.Destroy();
            return value; } set {} }

    /// <summary>
    /// At science level L above zero, the first buff of levels[L-1] is added to the config limit.
    /// At level 2 with buff 3 and a config limit of 5, the result is 8; at level 0 it is just 5.
    /// </summary>
    [Bindable]
    virtual public int warSlotsLimitByScience { get { var level = BaseService<ScienceService>.instance.Storage.scienceByName("PROTECTION_espionage").level;
            return level > 0 ? (int)BaseService<ScienceService>.instance.Storage.scienceByName("PROTECTION_espionage").config
                .levels[BaseService<ScienceService>.instance.Storage.scienceByName("PROTECTION_espionage").level - 1].buffs[0].buffValue  + config.warSlotsLimit : config.warSlotsLimit; } set {} }

    /// <summary>
    /// Shows the part of the limit that science does not explain as colour-tagged text. A buffed
    /// limit of 10 against 8 from science gives "+2" with its colour tag; a difference of zero or
    /// less gives an empty string.
    /// </summary>
    [Bindable]
    virtual public string warSlotsLimitBonus { get { return warSlotsLimit - warSlotsLimitByScience > 0 ? "[FF00FF]+" + (warSlotsLimit - warSlotsLimitByScience).ToString() : string.Empty; } set {} }

    [Bindable]
    virtual public int unionsAndPropositionsCount { get { return unions.Count + unionOffers.Count; } set { } }
	
	[Bindable]
	virtual public int unionNumLimit { get { return DiplomacyService.CalcUnionsCapacity(); } set { } }
	
	/// <summary>
	/// Limit minus current unions, for example 3 - 1 = 2. The result is not clamped, so it goes
	/// negative when unions exceed the limit.
	/// </summary>
	[Bindable]
	virtual public int freeUnionSlots { get { return unionNumLimit - unions.Count; } set { } }
	
	[Bindable]
	virtual public int raidSlotsLimit { get { return DiplomacyService.CalcPirateRaidsCapacity(); } set { } }

    [Bindable]
    virtual public int espionageSlotsLimit { get { return DiplomacyService.CalcEspionagesCapacity(); } set { } }

    /// <summary>
    /// Active wars plus the shown player's espionage missions still in progress.
    /// </summary>
    [Bindable]
    virtual public int WarsCount { get { return wars.Count + (BaseView2.ShownPlayer.Missions.GetInProgressMissionsByType(MissionType.ESPIONAGE)).Count; } set { } }

    /// <summary>
    /// Conflicts plus the shown player's pirate raids still in progress.
    /// </summary>
    [Bindable]
    virtual public int ConflictsCount { get { return conflicts.Count + (BaseView2.ShownPlayer.Missions.GetInProgressMissionsByType(MissionType.PIRATE_RAID)).Count; } set { } }
}
