/*
 * Switches a premium service's state by id and type. These are the same two fields
 * PremiumEnableLocalService sends when its count is not positive. The baseId given to the
 * constructor is stored on the command but not written into the request.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Premium;
using AstroLords.Commands;
using AstroLords.Services;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceSwitchState : TimeoutCommand {

		public readonly PremiumServiceType premiumType;
		public readonly int id;
		public readonly int baseId;

		public PremiumServiceSwitchState( PremiumServiceType premiumType, int id, int baseId ) : base( (int)ServerCommand.PremiumServiceSwitchState )
		{
			this.premiumType = premiumType;
			this.id = id;
			this.baseId = baseId;
		}

		protected override void DoPrepareRequest( CommandData data )
		{
			base.DoPrepareRequest( data );
			data.SetInt( "premiumServiceId", this.id);
			data.SetInt("type", ( int )this.premiumType);
		}
		
	}
}
