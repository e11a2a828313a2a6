/*
 * Buys auto-exploration for a base through PremiumBuyLocalService, sending the count under the
 * pilots key.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceBuyAutoExplorationCommand : PremiumBuyLocalService {
		
		public PremiumServiceBuyAutoExplorationCommand( int days, int baseId, int quantity )  : base( days, baseId, "pilots", quantity, ServerCommand.PremiumServiceBuyAutoExploration ) { 
		
		}
		
	}
}
