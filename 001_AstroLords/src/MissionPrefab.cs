/*
 * Pairs an inspector-set prefab with a mission filter type and result status. key and keyByMission
 * build the same "filter_status" string, so a mission finds its prefab by looking up its own key.
 */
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
        return mission.filterType + "_" + mission.resultStatus;
    }

    public string key
    {
        get
        {
            return _filterType + "_" + _resultStatus;
        }
    }
}
