/// <summary>
/// Withdraws a pending union offer made to another player, who is named in the request as
/// "interactingUserName".
/// </summary>
public sealed class UnionCancelOfferCommand : AstroLords.Commands.TimeoutCommand
{
	public readonly string interactingUserName;

	public UnionCancelOfferCommand(string interactingUserName) : base((int)Astrolords.Datatypes.ServerCommand.DiplomacyCancelUnionOffer)
	{
		this.interactingUserName = interactingUserName;
	}
	
	protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
	{
		data.SetString("interactingUserName", interactingUserName);
	}
}
