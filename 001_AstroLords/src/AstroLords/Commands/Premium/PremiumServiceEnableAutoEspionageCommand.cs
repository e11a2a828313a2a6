/*
 * Enables auto-espionage with a count under the spies key. As PremiumEnableLocalService decides, a
 * count of zero or less sends the switch-state command instead.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Premium;
using AstroLords.Commands;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceEnableAutoEspionageCommand : PremiumEnableLocalService {
		
		public PremiumServiceEnableAutoEspionageCommand(string key, int premiumServiceId, int quantity ) : base( key, premiumServiceId, PremiumServiceType.AUTO_ESPIONAGE, "spies", quantity, ServerCommand.PremiumServiceEnableAutoEspionage ) { 
		
		}
		
	}
}
