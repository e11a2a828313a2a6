/*
 * Buys auto-espionage for a base through PremiumBuyLocalService, sending the count under the spies
 * key.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceBuyAutoEspionageCommand : PremiumBuyLocalService {
		
		public PremiumServiceBuyAutoEspionageCommand( int days, int baseId, int quantity ) : base( days, baseId, "spies", quantity, ServerCommand.PremiumServiceBuyAutoEspionage ) {
		
		}
		
	}
}
