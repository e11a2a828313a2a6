/// <summary>
/// Asks the server to break the union with another player, who is named in the request as
/// "interactingUserName".
/// </summary>
public sealed class UnionBreakCommand : AstroLords.Commands.TimeoutCommand
{
	public readonly string interactingUserName;

	public UnionBreakCommand(string interactingUserName) : base((int)Astrolords.Datatypes.ServerCommand.DiplomacyUnionBreak)
	{
		this.interactingUserName = interactingUserName;
	}
	
	protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
	{
		data.SetString("interactingUserName", interactingUserName);
	}
}
