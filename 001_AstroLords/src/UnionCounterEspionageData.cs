/*
 * Holds the selections for the union counter-espionage popup: the player's own bases and the
 * union's bases, with the first of each preselected. Spies is kept within the number of spies on
 * the selected own base. Both lists must be non-null.
 */
using System.Collections.Generic;
using AstroLords.Domain.Base;
using AstroLords.Domain.Espionage;
using AstroLords.Services;
using UnityEngine;

public class UnionCounterEspionageData
{
    public readonly List<BaseInfo> bases;
    public readonly List<BaseInfo> unionBases;
    public readonly string interactingUserName;

    public readonly Dictionary<long, EspionageActivityInfo> enemyActivityMap;
    
    public BaseInfo currentBase;
    public BaseInfo currentUnionBase;
    public EspionageActivityInfo enemyActivity;

    private int _spies;

    public UnionCounterEspionageData(List<BaseInfo> userBases, List<BaseInfo> unionBases, string interactingUserName)
    {
        bases = userBases;
        this.unionBases = unionBases;
        this.interactingUserName = interactingUserName;
        
        enemyActivityMap = new Dictionary<long, EspionageActivityInfo>();
        
        // Empty lists leave the selection null. Spies and AvailiableSpies then fail, because they
        // read currentBase.id.
        currentBase = bases.Count > 0 ? bases[0] : null;
        currentUnionBase = unionBases.Count > 0 ? unionBases[0] : null;
    }

    public int Spies
    {
        get
        {
            // The getter clamps again and stores the result, so switching to a base with fewer
            // spies lowers the count: 8 stored with 5 available becomes 5.
            _spies = Mathf.Clamp(_spies, 0, BaseService<BasesService>.instance.getSpiesOnBase(currentBase.id));
            return _spies;
        }

        set { _spies = Mathf.Clamp(value, 0, BaseService<BasesService>.instance.getSpiesOnBase(currentBase.id)); }
    }

    public int AvailiableSpies
    {
        get { return BaseService<BasesService>.instance.getSpiesOnBase(currentBase.id); }
    }
}
