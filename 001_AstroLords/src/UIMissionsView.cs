/// <summary>
/// The filters of the missions list; the settings keep the chosen ones as these numbers, which
/// the missions popup reads as its own filters (All first).
/// </summary>
public static class UIMissionsView
{
    public enum TypeFilter
    {
        All,
        Allies,
        Explorations,
        IncomingAttaks,
        MyAttacks,
        Espionage,
        PirateRaid,
        Helps,
        Movements
    }

    public enum StatusFilter
    {
        All,
        Current,
        Finished
    }
}
