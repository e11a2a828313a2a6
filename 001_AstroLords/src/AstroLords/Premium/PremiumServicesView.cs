using System;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Premium
{
    /// <summary>
    /// The premium services window, and the offers to buy a service: each asks to confirm the
    /// price in deuterium and then activates the service; onResponse (when given) hears whether it
    /// was bought.
    /// </summary>
    public class PremiumServicesView : MonoBehaviour
    {
        private const string PopUpName = "Premium/PremiumServicesView";

        public static void Show()
        {
            PopUpController.Instance.showPopUp(PopUpName);
        }

        public static void ShowBuyPremiumAccountProposition(string message, Action<bool> onResponse = null)
        {
            ShowProposition(message, PremiumServicesConfig.PremiumAccountName, -1, -1, -1, -1, onResponse);
        }

        public static void ShowBuyServiceProposition(string message, string serviceName, Action<bool> onResponse = null)
        {
            ShowProposition(message, serviceName, -1, -1, -1, -1, onResponse);
        }

        /// <summary>Offers a service that works on the base.</summary>
        public static void ShowBuyLocalServiceProposition(string message, string serviceName, long baseId)
        {
            ShowProposition(message, serviceName, baseId, -1, -1, -1, null);
        }

        /// <summary>
        /// Offers a service for its owner, a base or a lord as the service's config says; amount
        /// (spies or pilots, -1 for none) goes with it.
        /// </summary>
        public static void ShowBuyLocalServiceProposition(string message, string serviceName, int amount, long ownerId)
        {
            PremiumServicesConfig.PremiumServiceConfig config = GetConfig(serviceName);
            bool onGeneral = config != null && config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_GENERAL;
            ShowProposition(message, serviceName, onGeneral ? -1 : ownerId, onGeneral ? ownerId : -1, -1, -1, null);
        }

        /// <summary>Offers automatic exploration from the base whenever it has its present pilots.</summary>
        public static void ShowBuyAutoexplorationServiceProposition(long baseId)
        {
            ShowProposition(string.Empty, PremiumServicesConfig.AutoExplorationServiceName, baseId, -1, -1,
                Math.Max(1, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Pilot, baseId)), null);
        }

        /// <summary>Offers automatic espionage from the base whenever it has its present spies.</summary>
        public static void ShowBuyAutoespionageServiceProposition(long baseId)
        {
            ShowProposition(string.Empty, PremiumServicesConfig.AutoEspionageServiceName, baseId, -1,
                Math.Max(1, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Spy, baseId)), -1, null);
        }

        private static PremiumServicesConfig.PremiumServiceConfig GetConfig(string serviceName)
        {
            PremiumServicesConfig.PremiumServiceConfig config = null;
            if (PremiumServicesConfig.Instance != null)
            {
                PremiumServicesConfig.Instance.Configs.TryGetValue(serviceName, out config);
            }
            return config;
        }

        private static void ShowProposition(string message, string serviceName, long baseId, long lordId, int spies, int pilots, Action<bool> onResponse)
        {
            PremiumServicesConfig.PremiumServiceConfig config = GetConfig(serviceName);
            if (config == null)
            {
                Debug.LogError("No premium service config " + serviceName);
                if (onResponse != null)
                {
                    onResponse(false);
                }
                return;
            }
            string intervalName = string.IsNullOrEmpty(config.AutoProlongIntervalName) ? config.FirstIntervalName : config.AutoProlongIntervalName;
            string question = string.IsNullOrEmpty(message)
                ? string.Format(AstroLordsLocalization.getValue("PREMIUM_BUY_SERVICE_QUESTION"), config.GetLocalizedTitle())
                : message;
            SpendingConfirmationPopup.Show(confirmed =>
            {
                bool activating = confirmed && PremiumServicesController.Instance.Activate(serviceName, intervalName, baseId, lordId, spies, pilots, false,
                    (CommandData responseData, CommandData requestData) =>
                    {
                        if (onResponse != null)
                        {
                            onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                        }
                    });
                if (!activating && onResponse != null)
                {
                    onResponse(false);
                }
            }, question, config.GetPricePerInterval(intervalName), CurrencyType.DEUTERIUM);
        }
    }
}
