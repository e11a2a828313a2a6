/*
 * Asks the server to accelerate a base's manoeuvre, identifying the base only by its id.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
	public class OortAccelerateManeuverCommand : TimeoutCommand
	{
		public readonly long baseId;

		public OortAccelerateManeuverCommand( long baseId ) : base( (int)ServerCommand.OortAccelerateManeuver )
		{
			this.baseId = baseId;
		}

		protected override void DoPrepareRequest( CommandData data )
		{
			data.SetLong("baseId", baseId);

			base.DoPrepareRequest( data );
		}
	}
}
