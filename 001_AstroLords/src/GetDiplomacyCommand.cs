/*
 * Fetches diplomacy data and hands only the reply's nested "data" object to the base response.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

public sealed class GetDiplomacyCommand : AstroLords.Commands.TimeoutCommand
{
	public GetDiplomacyCommand() : base(1740)
	{
	}
	
	protected override Response DoProcessResponse(CommandData data)
	{
		data = data.GetCommandData("data");
		return base.DoProcessResponse(data);
	}
}
