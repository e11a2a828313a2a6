/*
 * Mission rules from the missions config. Maps keyed by mission or sabotage type hold one entry
 * per enum member name, as in {"missionTypeToAccelerationPriceInDeuterium": {"ESPIONAGE": 10}}.
 * Times are in milliseconds unless the name says otherwise.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.UI.Premium;
using Astrolords.Datatypes;
using UnityEngine;

public class MissionConfig : BaseDataConfigInfo
{
    public static MissionConfig Instance { get; private set; }

    public readonly int missionSlotsLimit;
    public readonly int missionStorageLimit;
    public readonly int maxItemsInPage;
    public readonly int involvedLordsLimit;
    public readonly int maxLostPilots;
    public readonly int mineralsCapacityPerExplorer;
    public readonly int microchipsCapacityPerExplorer;
    public readonly int surpriceActivatePrice;
    public readonly int pirateRaidMissionArrivalTimeInMinutes;
    public readonly long espionageMissionCooldownInterval;
    public readonly float spiesLossInPercentage;
    public readonly float maxSabotage;
    public readonly float DeniedTimeIntervalInPercentageForAssistMission;
    public readonly EntityContainer espionageMissionSendOutRadarRangePrice;
    public readonly Dictionary<MissionType, int> missionTypeToAccelerationPriceInDeuterium;
    public readonly Dictionary<MissionType, float> missionTypeToArrivalTimeAccelerationMultiplier;
    public readonly Dictionary<MissionType, long> missionTypeToMinArrivalTime;
    public readonly Dictionary<SabotageType, float> sabotageMultiplierMap;

    public MissionConfig(CommandData data) : base(data)
    {
        Instance = this;
        missionSlotsLimit = data.GetInt("missionSlotsLimit");
        missionStorageLimit = data.GetInt("missionStorageLimit");
        maxItemsInPage = data.GetInt("maxItemsInPage");
        involvedLordsLimit = data.GetInt("involvedLordsLimit");
        maxLostPilots = data.GetInt("maxLostPilots");
        mineralsCapacityPerExplorer = data.GetInt("mineralsCapacityPerExplorer");
        microchipsCapacityPerExplorer = data.GetInt("microchipsCapacityPerExplorer");
        surpriceActivatePrice = data.GetInt("surpriceActivatePrice");
        pirateRaidMissionArrivalTimeInMinutes = data.GetInt("pirateRaidMissionArrivalTimeInMinutes");
        espionageMissionCooldownInterval = data.GetLong("espionageMissionCooldownInterval");
        spiesLossInPercentage = data.GetFloat("spiesLossInPercentage");
        maxSabotage = data.GetFloat("maxSabotage");
        DeniedTimeIntervalInPercentageForAssistMission = data.GetFloat("DeniedTimeIntervalInPercentageForAssistMission");
        espionageMissionSendOutRadarRangePrice = new EntityContainer(data.GetCommandData("espionageMissionSendOutRadarRangePrice"));
        missionTypeToAccelerationPriceInDeuterium = ConfigDataReader.ReadEnumIntMap<MissionType>(data, "missionTypeToAccelerationPriceInDeuterium");
        missionTypeToArrivalTimeAccelerationMultiplier = ConfigDataReader.ReadEnumFloatMap<MissionType>(data, "missionTypeToArrivalTimeAccelerationMultiplier");
        missionTypeToMinArrivalTime = ConfigDataReader.ReadEnumLongMap<MissionType>(data, "missionTypeToMinArrivalTime");
        sabotageMultiplierMap = ConfigDataReader.ReadEnumFloatMap<SabotageType>(data, "sabotageMultiplierMap");
    }

    /// <summary>
    /// The shortest travel time an accelerated mission of the type may have; 0 when not set.
    /// </summary>
    public long GetMinArrivalTime(MissionType type)
    {
        long time;
        return missionTypeToMinArrivalTime.TryGetValue(type, out time) ? time : 0L;
    }

    /// <summary>
    /// The deuterium price of accelerating a mission of the type; -1 (the popups' "no acceleration") when not set.
    /// </summary>
    public static int GetAcceleratePrice(MissionType type)
    {
        int price;
        return Instance.missionTypeToAccelerationPriceInDeuterium.TryGetValue(type, out price) ? price : -1;
    }

    public static string LocalizedMissionType(MissionType type)
    {
        return AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", type);
    }

    /// <summary>
    /// The data of the one-time premium pop-up that offers accelerating a mission of the type.
    /// </summary>
    public OneTimePremiumPopUpData accelerateMissionPremiumService(MissionType type, object data, GameObject receiver)
    {
        return new OneTimePremiumPopUpData(OneTimePremiumType.ACCELERATE_MISSION, GetAcceleratePrice(type), receiver, data);
    }
}
