/*
 * Builds the two lists for the global premium tab: names of services that may be offered for
 * purchase, taken from config, and services the player already holds, taken from
 * BaseModel.PremiumServices. Both lists keep only global services and leave out the subscription
 * and the premium account.
 */
using System.Collections.Generic;
using AstroLords.Player;
using Assets.Scripts.Base.Logic;

namespace AstroLords.Premium
{
    public class GlobalPremiumServicesTabView : PremiumServicesTabView
    {
        protected override List<string> GetProposedServicesNames()
        {
            var name = new List<string>();
            // The result keeps the order in which Configs.Values yields entries; nothing sorts it.
            foreach (PremiumServicesConfig.PremiumServiceConfig serviceConfig in PremiumServicesConfig.Instance.Configs.Values)
            {
                if (!serviceConfig.IsGlobal)
                {
                    continue;
                }
                // The subscription and the premium account are excluded by name even when they are
                // global and proposable.
                if (serviceConfig.Name == PremiumServicesConfig.PremiumSubscriptionServiceName)
                {
                    continue;
                }
                if (serviceConfig.Name == PremiumServicesConfig.PremiumAccountName)
                {
                    continue;
                }
                if (!serviceConfig.ProposingAllowed)
                {
                    continue;
                }
                name.Add(serviceConfig.Name);
            }
            return name;
        }
        
        protected override List<PremiumService> GetShownPremiumServices()
        {
            var premiumServices = new List<PremiumService>();
            // Unlike the proposal list, no ProposingAllowed check is made, so a held service stays
            // visible even when it is no longer offered. Every held entry is added separately.
            foreach (PremiumService service in BaseModel.PremiumServices.Services.Values)
            {
                if (service.Name == PremiumServicesConfig.PremiumSubscriptionServiceName)
                {
                    continue;
                }
                if (service.Name == PremiumServicesConfig.PremiumAccountName)
                {
                    continue;
                }
                if (!service.IsGlobal)
                {
                    continue;
                }
                premiumServices.Add(service);
            }
            return premiumServices;
        }
    }
}
