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
        /* Убраем флаг IncomingAttackRelated. Если не сделать этого, то GameObjectQueue
         * будут для _OutgoingAttack и _OutgoingAttack |= IncomingAttackRelated разными
         * */
        FilterMissionFlags filterFlags = mission.filterType;
        filterFlags &= ~FilterMissionFlags.IncomingAttackRelated;
        filterFlags &= ~FilterMissionFlags._Outgoing;
        filterFlags &= ~FilterMissionFlags._Incoming;
        filterFlags &= ~FilterMissionFlags.PVP;
        filterFlags &= ~FilterMissionFlags.OutgoingAttack;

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
