/// <summary>
/// Answers another player's union offer, sending their name as "interactingUserName" and the
/// decision as the boolean "accepted".
/// </summary>
public sealed class UnionRespondToOfferCommand : AstroLords.Commands.TimeoutCommand
{
	public readonly string interactingUserName;
	public readonly bool accept;

	public UnionRespondToOfferCommand(string interactingUserName, bool accepted) : base((int)Astrolords.Datatypes.ServerCommand.DiplomacyUnionRespondToOffer)
	{
		this.interactingUserName = interactingUserName;
		accept = accepted;
	}
	
	protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
	{
		data.SetString("interactingUserName", interactingUserName);
		data.SetBool("accepted", accept);
	}
}
