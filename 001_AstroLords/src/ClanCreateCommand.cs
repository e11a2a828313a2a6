/// <summary>
/// Asks the server to create a clan, sending only the chosen name as "name".
/// </summary>
public sealed class ClanCreateCommand : AstroLords.Commands.TimeoutCommand
{
	public readonly string name;
	
	public ClanCreateCommand(string name):base((int)Astrolords.Datatypes.ServerCommand.DiplomacyClanCreate)
	{
		this.name = name;
	}
	
	protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
	{
		data.SetString("name", name);
	}
	
}
