/*
 * Holds the player's bases by id and derives figures for the base currently shown by BaseView2.
 * CurrentBase and CurrentStarBase look up BaseView2.ShownBaseId and return null when that id is
 * not held. The energy and worker properties add up manoeuvre costs and the repair needs of
 * cannons and radars under repair. The spy counts combine the shown player's base model,
 * DiplomacyService and in-progress missions. AddBase and ClearBases are the only methods here that
 * change the dictionary.
 */
using System.Collections.Generic;
using AstroLords.Domain.Base;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Player;
using System;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.Domain.Missions;
using AstroLords.Configs;
using AstroLords.Base.Buildings.Starbase;
using Astrolords.Datatypes;

public class BasesService : BaseService<BasesService>
{
    private Dictionary<long, ExtendedBaseInfo> _bases = new Dictionary<long, ExtendedBaseInfo>();

    public StarBaseInfo CurrentStarBase
    {
        get
        {
            if (!_bases.ContainsKey(BaseView2.ShownBaseId))
            {
                return null;
            }
            return _bases[BaseView2.ShownBaseId].starBase;
        }
    }

    public ExtendedBaseInfo CurrentBase
    {
        get { return _bases.ContainsKey(BaseView2.ShownBaseId) ? _bases[BaseView2.ShownBaseId] : null; }
    }

    public int energyConsumptionForCurrentStarBase
    {
        get
        {
            int energy = 0;

            if (this.CurrentBase != null && this.CurrentBase.movementStorage != null && this.CurrentBase.movementStorage.serverManeuver != null)
            {
                var config = ConfigController.Instance.getConfig<OortCloudConfig>();
                // Taking the absolute value and clamping, then casting to int, gives 0 or 1.
                // Example: a speedShift of 0.4 gives 0, and a bearingShift of -3 gives 1, so only
                // the bearing price is charged.
                int speedValue = (int)UnityEngine.Mathf.Clamp01(Math.Abs(this.CurrentBase.movementStorage.serverManeuver.speedShift));
                int bearingValue = (int)UnityEngine.Mathf.Clamp01(Math.Abs(this.CurrentBase.movementStorage.serverManeuver.bearingShift));

                // Any manoeuvre with a target location is charged one unit of both speed and
                // bearing.
                if (this.CurrentBase.movementStorage.serverManeuver.targetLocation != null)
                {
                    speedValue = 1;
                    bearingValue = 1;
                }

                energy += UnityEngine.Mathf.RoundToInt(speedValue * config.maneuverSpeedChangingPricePerUnitInEnergy);
                energy += UnityEngine.Mathf.RoundToInt(bearingValue * config.maneuverDegreeChangingPricePerUnitInEnergy);
            }

            // Without a star base, only the manoeuvre part is returned, which is 0 when there is
            // no manoeuvre.
            if (this.CurrentStarBase == null)
            {
                return energy;
            }

            foreach (var cannon in this.CurrentStarBase.cannons)
            {
                // Only cannons, and below them radars, that are under repair add their repair
                // requirement.
                if (!cannon.repairing)
                {
                    continue;
                }

                energy += cannon.repairRequirementInfo.energy;
            }

            foreach (var radar in this.CurrentStarBase.radars)
            {
                if (!radar.repairing)
                {
                    continue;
                }

                energy += radar.repairRequirementInfo.energy;
            }

            return energy;
        }
    }

    public int workerConsumptionForCurrentStarBase
    {
        get
        {
            int workers = 0;
            // Worker use comes only from repairs, so with no star base it is 0.
            if (this.CurrentStarBase == null)
            {
                return workers;
            }

            foreach (var cannon in this.CurrentStarBase.cannons)
            {
                if (!cannon.repairing)
                {
                    continue;
                }

                workers += cannon.repairRequirementInfo.workers;
            }

            foreach (var radar in this.CurrentStarBase.radars)
            {
                if (!radar.repairing)
                {
                    continue;
                }

                workers += radar.repairRequirementInfo.workers;
            }

            return workers;
        }
    }

    public List<BaseInfo> AllUserBases
    {
        // A new list is built on each access. Bases, by contrast, returns the live dictionary, so
        // changes through it affect this service.
        get { return DictionaryUtils.convertFromDictToList<ExtendedBaseInfo, BaseInfo>(_bases.Values); }
    }

    public Dictionary<long, ExtendedBaseInfo> Bases
    {
        get { return _bases; }
    }

    public List<ExtendedBaseInfo> ExtendedBases
    {
        get { return new List<ExtendedBaseInfo>(_bases.Values); }
    }

    public bool isCurrentBaseContainsSpies
    {
        get { return CurrentBase != null && DiplomacyService.instance.getTotalEnemySpiesOnBase(CurrentBase.id) > 0; }
    }

    public void AddBase(CommandData data, long baseId, long playerId, int index, string name, BaseType baseType, BaseLocationInfo location)
    {
        // Dictionary.Add throws if the base id is already present, so a repeat id needs ClearBases
        // first.
        _bases.Add(baseId, new ExtendedBaseInfo(baseId, playerId, index, name, baseType, location, data));
    }

    public void ClearBases()
    {
        foreach (var value in _bases.Values)
        {
            // Each base is destroyed before the dictionary is emptied.
            value.Destroy();
        }

        _bases.Clear();
    }

    public int getTotalSpiesByBaseIncludeSpiesInMission(ExtendedBaseInfo baseInfo)
    {
        // Total is spies on the base plus the player's spies sent out from it via DiplomacyService
        // plus spies in in-progress missions started there.
        return this.getSpiesOnBase(baseInfo.id) + 
               DiplomacyService.instance.getMyTotalSpiesFromBase(baseInfo.id) +
               this.getSpiesInMissionForBase(baseInfo.id);
    }

    public int getSpiesInMissionForBase(long baseId)
    {
        int spies = 0;
        foreach (MissionInfo missionInfo in PlayerModel.CurrPlayer.Missions.getMissions)
        {
            // Skips missions that are not in progress or did not start from this base. Only
            // evacuation and espionage missions carry spies in this count.
            if (!missionInfo.isInProgress ||
                missionInfo.source.id != baseId)
            {
                continue;
            }

            if (missionInfo is EvacuationSpiesMissionInfo)
            {
                spies += (missionInfo as EvacuationSpiesMissionInfo).spies;
            }
            else if (missionInfo is EspionageMissionInfo)
            {
                spies += (missionInfo as EspionageMissionInfo).spies;
            }
        }

        return spies;
    }

    public bool isExistBaseById(long baseId)
    {
        return _bases.ContainsKey(baseId);
    }

    public BaseInfo GetBaseInfo(long baseId)
    {
        return _bases.ContainsKey(baseId) ? _bases[baseId] : null;
    }

    public int getSpiesOnBase(long baseId)
    {
        // The count comes from BaseView2.ShownPlayer's base model, not from the bases held in this
        // service.
        return BaseView2.ShownPlayer.GetBaseModel(baseId).EntitiesCountOnBase(EntityType.Spy);
    }

    public int getRealMaxCapacityByBase(long baseId, EntityCategory category)
    {
        return BaseView2.ShownPlayer.GetBaseModel(baseId).GetStorageCapacity(category);
    }

    public override void Init()
    {
        base.Init();
    }
}
