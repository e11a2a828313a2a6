/// <summary>
/// Offers a union to another player, who is named in the request as "interactingUserName".
/// </summary>
public sealed class UnionOfferCommand : AstroLords.Commands.TimeoutCommand
{
	public readonly string interactingUserName;

	public UnionOfferCommand(string interactingUserName) : base((int)Astrolords.Datatypes.ServerCommand.DiplomacyCreateUnionOffer)
	{
		this.interactingUserName = interactingUserName;
	}
	
	protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
	{
		data.SetString("interactingUserName", interactingUserName);
	}
}
