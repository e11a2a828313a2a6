/*
 * Defines the data for a premium-purchase pop-up. Also holds an obsolete observer behaviour that
 * forwards that data to its listener and requests a premium account purchase once the player
 * confirms.
 */
using AstroLords.Services;
using AstroLords.UI;
using UnityEngine;

namespace AstroLords.UI.Premium
{
    public class PremiumPopUpData
    {
        public readonly string PremiumServiceName;
        public readonly bool IsCloseAllPopUps;
        public readonly string IntervalName;
        public readonly int BaseId;
        public readonly int GeneralId;
        public readonly bool Autoprolong;
        public readonly bool CloseAllPopupsAfterBuy;

        /// <summary>
        /// Leaves CloseAllPopupsAfterBuy at false; the caller passes the service name directly.
        /// </summary>
        public PremiumPopUpData(string premiumServiceName, string intervalName, int baseId, int generalId, bool autoprolong)
        {
            PremiumServiceName = premiumServiceName;
            IntervalName = intervalName;
            BaseId = baseId;
            GeneralId = generalId;
            Autoprolong = autoprolong;
        }

        public PremiumPopUpData(AstroLords.Domain.Premium.PremiumServiceType type, string intervalName, int baseId,
            int generalId, bool autoprolong, bool closeAllPopupsAfterBuy)
        {
            // The legacy service type is turned into its name through PremiumServicesConfig, so
            // both constructors end with a name string.
            PremiumServiceName = AstroLords.Premium.PremiumServicesConfig.LegacyServiceTypeToName(type);
            IntervalName = intervalName;
            BaseId = baseId;
            GeneralId = generalId;
            Autoprolong = autoprolong;
            CloseAllPopupsAfterBuy = closeAllPopupsAfterBuy;
        }
    }

    [System.Obsolete]
    public class PremiumPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<PremiumPopUpData>
    {
        protected override void DataHasChanged(string key, PremiumPopUpData data)
        {
            base.DataHasChanged(key, data);
            // After the base handling, each data change is passed on to the listener on this game
            // object.
            SetValueToListener(data, gameObject);
        }

        public void onBuyPremiumAccountClick(bool confirmed, string intervalName, int baseId, int generalId, bool autoprolong)
        {
            // An unconfirmed dialog result ends here without any purchase request.
            if (!confirmed)
            {
                return;
            }

            PremiumServiceOld.instance.buyPremiumAccount(intervalName, intervalName, baseId, generalId, autoprolong);
        }
    }
}
