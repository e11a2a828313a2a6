/*
 * Enables auto-exploration with a count under the pilots key. As PremiumEnableLocalService
 * decides, a count of zero or less sends the switch-state command instead.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Premium;
using AstroLords.Commands;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceEnableAutoExplorationCommand : PremiumEnableLocalService {
		
		
		
		public PremiumServiceEnableAutoExplorationCommand(string key, int premiumServiceId, int quantity )  : base(key, premiumServiceId, PremiumServiceType.AUTO_EXPLORATION, "pilots", quantity, ServerCommand.PremiumServiceEnableAutoExploration) { 
		
		}
		
		
		
		
		
	}
}
