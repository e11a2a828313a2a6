/*
 * Sends a new course for a base, taken from a manoeuvre model's end speed and end bearing.
 */
using Astrolords.Datatypes;
using AstroLords.Base;
using UnityEngine;

namespace AstroLords.Commands.OortCloud
{
	public class OortMakeManeuverCommand : TimeoutCommand
	{
		public readonly IReadonlyManeurModel maneuver;
		public readonly long baseId;

		public OortMakeManeuverCommand( long baseId, IReadonlyManeurModel maneuver ) : base( (int)ServerCommand.OortMakeManeuver )
		{
			this.baseId = baseId;
			this.maneuver = maneuver;
		}

		protected override void DoPrepareRequest( CommandData data )
		{
			data.SetLong( "baseId", baseId );
			// Speed and bearing are sent as rounded integers, with the bearing first passed
			// through MathUtil.clampAngle. Acceleration is always sent as false by this command.
			data.SetInt( "speed", Mathf.RoundToInt( ( float ) maneuver.EndSpeed ) );
			data.SetInt( "bearing", Mathf.RoundToInt( MathUtil.clampAngle( maneuver.EndBearing ) ) );
			data.SetBool( "accelerated", false );

			base.DoPrepareRequest( data );
		}
	}
}
