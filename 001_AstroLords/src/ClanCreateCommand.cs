public sealed class ClanCreateCommand : AstroLords.Commands.TimeoutCommand
{
	public readonly string name;
	
	public ClanCreateCommand(string name):base(1720)
	{
		this.name = name;
	}
	
	protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
	{
		data.SetString("name", name);
	}
	
}
