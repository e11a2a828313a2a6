/// <summary>
/// Mission counts per filter, as MissionsModel and the mission lists compute them.
/// </summary>
public class MissionsStatistics
{
    public int all;
    public int current;
    public int finished;
    public int allies;
    public int exploration;
    public int incomingAttacks;
    public int myAttacks;
    public int myAttacksInprogress;
    public int espionage;
    public int pirateRaid;
    public int currentEspionage;
    public int currentIncomingAttacks;
    public int movements;
    public int helps;
    public int assist;
    public int missionLimit;
    public int filterCurrent;
    public int filterFinished;
}
