/*
 * Requests that a base manoeuvre to a given point in the cloud map, sending the base id, the
 * target latitude and longitude, and whether to accelerate. The location is read through a
 * read-only model when the request is prepared, so its values at send time are the ones used.
 */
using Astrolords.Datatypes;
using AstroLords.Base;

namespace AstroLords.Commands.OortCloud
{
	public class CreateManeuverToSpecificPointCommand : TimeoutCommand
	{
		public readonly long baseId;
		public readonly IReadonlyOortLocationModel location;
		public readonly bool accelerated;

		public CreateManeuverToSpecificPointCommand( long baseId, IReadonlyOortLocationModel location, bool accelerated ) : base( (int)ServerCommand.CreateManeuverToSpecificPoint )
		{
			this.baseId = baseId;
			this.location = location;
			this.accelerated = accelerated;
		}

		protected override void DoPrepareRequest( CommandData data )
		{
			data.SetLong( "baseId", baseId );
			data.SetFloat( "lat", location.Latitude );
			data.SetFloat( "lng", location.Longitude );
			data.SetBool( "accelerated", accelerated );
			
			base.DoPrepareRequest( data );
		}
	}
}
