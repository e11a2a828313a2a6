/*
 * Base for commands that buy a premium service on a base for a number of days. Subclasses supply
 * the server command and the resource key.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Commands.Premium
{
	public class PremiumBuyLocalService : TimeoutCommand {
		public readonly int baseId;
		public readonly string resourceName;
		public readonly int quantity;
		public readonly int days;
		
		public PremiumBuyLocalService( int days, int baseId, string resourceName, int quantity, ServerCommand command ) : base( (int) command )
		{
			this.baseId = baseId;
			this.resourceName = resourceName;
			this.quantity = quantity;
			this.days = days;
		}
		
		protected override void DoPrepareRequest( CommandData data )
		{
			base.DoPrepareRequest( data );
			data.SetInt( "baseId", this.baseId );
			data.SetInt( "days", this.days );
			// The resource name is used as the key, so the count goes under spies or pilots
			// depending on the subclass.
			data.SetInt( this.resourceName, this.quantity );
		}
	}
}
