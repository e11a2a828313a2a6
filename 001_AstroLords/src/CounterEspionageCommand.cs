/// <summary>
/// Sends a counter-espionage request carrying a base id as "baseId", a spy count as "spies" and
/// another player's name as "interactingUserName".
/// </summary>
public class CounterEspionageCommand : AstroLords.Commands.TimeoutCommand
{
	public readonly long baseId;
	public readonly int spies;
	public readonly string interactingUserName;

	public CounterEspionageCommand(long baseId, int spies, string interactingUserName) : base((int)Astrolords.Datatypes.ServerCommand.DiplomacyCounterEspionage)
	{
		this.baseId = baseId;
		this.spies = spies;
		this.interactingUserName = interactingUserName;
	}
	
	protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
	{
		data.SetLong("baseId", baseId);
		data.SetInt("spies", spies);
		data.SetString("interactingUserName", interactingUserName);
	}
}
