using System;
using AstroLords.Domain.Missions;

[Serializable]
public class MissionPrefab
{
    public UnityEngine.GameObject prefab;

    [UnityEngine.SerializeField]
    private FilterMissionFlags _filterType;
    [UnityEngine.SerializeField]
    private MissionResultStatus _resultStatus;

    public static string keyByMission(MissionInfo mission)
    {
        FilterMissionFlags filterFlags = mission.filterType;

        return filterFlags + "_" + mission.resultStatus;
    }

    public string key
    {
        get
        {
            return _filterType + "_" + _resultStatus;
        }
    }
}
