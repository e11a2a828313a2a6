/*
 * Requests the cloud map data with no parameters. The response override only defers to the base
 * class.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public class OortGetDataCommand : TimeoutCommand
	{
		public OortGetDataCommand() : base( (int)ServerCommand.OortGetData )
		{
		}

		protected override Response DoProcessResponse( CommandData data )
		{
			return base.DoProcessResponse( data );
		}
	}
}
