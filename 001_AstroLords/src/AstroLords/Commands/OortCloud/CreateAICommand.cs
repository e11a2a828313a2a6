/*
 * Sends a location's latitude and longitude as "lat" and "lng" floats in a request to create an AI
 * at that point.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Commands.OortCloud
{
	public class CreateAICommand : TimeoutCommand
	{
		public readonly BaseLocationInfo location;

		public CreateAICommand(BaseLocationInfo location) : base((int)ServerCommand.CreateAI)
		{
			this.location = location;
		}

		protected override void DoPrepareRequest( CommandData data )
		{
			data.SetFloat("lat", location.latitude);
			data.SetFloat("lng", location.longitude);

			base.DoPrepareRequest(data);
		}
	}
}
