/*
 * Battle aim holding a duration, read as a long from the "duration" field.
 */
using Astrolords.Datatypes;

public class BattleAimTimeout : BattleAim
{
    public const string ConstName = "TIMEOUT";
    public readonly long Duration;
    public BattleAimTimeout(string name, CommandData data)
		: base(name, data)
    {
        Duration = data.GetLong("duration");
    }
}
