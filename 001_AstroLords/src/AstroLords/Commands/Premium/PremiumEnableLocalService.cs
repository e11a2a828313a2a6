/*
 * Base for commands that turn on a premium service with a resource count. The count is sent under
 * a key named by the subclass, together with the service id and type.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain.Premium;

namespace AstroLords.Commands.Premium
{
	public class PremiumEnableLocalService : TimeoutCommand {
		public readonly int id;
		public readonly string resourceName;
		public readonly int quantity;
		public readonly PremiumServiceType type;
		public readonly string key;
		
		public PremiumEnableLocalService( string key, int id, PremiumServiceType type, string resourceName, int quantity, ServerCommand command ) : base( (int) command )
		{
			this.key = key;
			this.id = id;
			this.resourceName = resourceName;
			this.quantity = quantity;
			this.type = type;
			// A positive quantity keeps the given command; otherwise the id becomes
			// PremiumServiceSwitchState. For example, quantity 3 sends the enable command and
			// quantity 0 sends the switch-state command.
			_commandId = (int) ( quantity > 0 ? command : ServerCommand.PremiumServiceSwitchState );
		}
		
		protected override void DoPrepareRequest( CommandData data )
		{
			base.DoPrepareRequest( data );
			data.SetInt( "premiumServiceId", this.id );
			data.SetInt( "type", (int) this.type );
			data.SetInt( this.resourceName, this.quantity );
		}
	}
}
