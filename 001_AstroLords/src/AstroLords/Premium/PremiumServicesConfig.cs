/*
 * The premium services by name: {"ServerWithSubscription": bool, "services": [{"name", "type":
 * "<PremiumServiceType>", "global": bool, "proposingAllowed": bool, "durable": bool, "price": n,
 * "intervals": {"<interval name>": price}, "autoProlongInterval": "<interval name>", "maxQuantity":
 * n, "services": ["<name>", ...] (a pack of other services)}]}. Texts and icons come from the
 * localization under "premiumServices_<name>_title", "_description" and "_icon".
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Premium
{
    /// <summary>
    /// Builds the name-keyed table of service configs and publishes itself as Instance at the start
    /// of the constructor, so the last config built replaces any earlier one for
    /// PremiumService.Create and PremiumService.Config.
    /// </summary>
    public class PremiumServicesConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// These names are compared with the "name" of service data; PremiumService.Create picks
        /// its models for the two auto services by them, and the model finds the account and the
        /// subscription by the first two.
        /// </summary>
        public const string PremiumAccountName = "PREMIUM_ACCOUNT";
        public const string PremiumSubscriptionServiceName = "PREMIUM_SUBSCRIPTION";
        public const string AccelerateScienceServiceName = "ACCELERATE_SCIENCE";
        public const string AutoExplorationServiceName = "AUTO_EXPLORATION";
        public const string AutoEspionageServiceName = "AUTO_ESPIONAGE";
        public const string AutoPurchaseSlotsServiceName = "INCREASING_AUTO_PURCHASE_SLOTS_LIMIT";
        public const string AutoEquipMinibotsServiceName = "AUTO_EQUIP_MINIBOTS";
        public const string AutoEquipShellsServiceName = "AUTO_EQUIP_SHELLS";
        public const string AutoEquipStarbaseServiceName = "AUTO_EQUIP_STARBASE";
        public const string HideAsteroidInRadar = "HIDE_ASTEROID_IN_RADAR";
        public const string IncreaseEspionageSlotsLimit = "INCREASING_ESPIONAGE_SLOTS_LIMIT";
        public const string IncreasingReplayLimit = "INCREASING_REPLAY_LIMIT";
        public const string IncreasingUnionLimit = "INCREASING_UNION_LIMIT";
        public const string SellingSlotsLimitName = "INCREASING_SELLING_SLOTS_LIMIT";

        /// <summary>
        /// Read from "type"; PremiumService.Create makes a base-bound service for APPLYABLE_ON_BASE
        /// and a lord-bound one for APPLYABLE_ON_GENERAL.
        /// </summary>
        public enum PremiumServiceType
        {
            GLOBAL,
            APPLYABLE_ON_BASE,
            APPLYABLE_ON_GENERAL
        }

        public class PremiumServiceConfig
        {
            public readonly string Name;
            public readonly PremiumServiceType Type;
            public readonly bool IsGlobal;
            public readonly bool ProposingAllowed;
            public readonly bool Durable;
            public readonly int Price;
            public readonly int MaxQuantity;
            public readonly string AutoProlongIntervalName;
            public readonly string FirstIntervalName;
            public readonly List<string> Services;
            public readonly List<AstroLords.Buffs.BuffConfig> Buffs = new List<AstroLords.Buffs.BuffConfig>();
            private readonly Dictionary<string, int> _pricesPerInterval = new Dictionary<string, int>();

            public PremiumServiceConfig(CommandData data)
            {
                Name = data.GetString("name");
                Type = ConfigDataReader.ReadEnum(data, "type", PremiumServiceType.GLOBAL);
                // An explicit "global" wins over the type: type APPLYABLE_ON_BASE without "global"
                // gives false, while the same type with "global": true gives true.
                IsGlobal = data.ContainsKey("global") ? data.GetBool("global") : Type == PremiumServiceType.GLOBAL;
                // When these keys are absent, proposing is allowed but the service is not durable.
                ProposingAllowed = !data.ContainsKey("proposingAllowed") || data.GetBool("proposingAllowed");
                Durable = data.ContainsKey("durable") && data.GetBool("durable");
                Price = data.ContainsKey("price") ? data.GetInt("price") : 0;
                // No "maxQuantity" means int.MaxValue, in effect no limit.
                MaxQuantity = data.ContainsKey("maxQuantity") ? data.GetInt("maxQuantity") : int.MaxValue;
                // This is empty, not null, when the key is absent; ManagePremiumServicePopup
                // passes the value on as it is.
                AutoProlongIntervalName = data.ContainsKey("autoProlongInterval") ? data.GetString("autoProlongInterval") : string.Empty;
                Services = ConfigDataReader.ReadList<string>(data, "services");
                ConfigDataReader.ReadObjects(data, "buffs").ForEach(buff => Buffs.Add(new AstroLords.Buffs.BuffConfig(buff)));
                if (data.ContainsKey("intervals"))
                {
                    CommandData intervals = data.GetCommandData("intervals");
                    foreach (string interval in intervals.GetKeys())
                    {
                        _pricesPerInterval[interval] = intervals.GetInt(interval);
                        // The ?? keeps the first key that GetKeys yields; FirstIntervalName stays
                        // null when there is no "intervals" object or it has no keys.
                        FirstIntervalName = FirstIntervalName ?? interval;
                    }
                }
            }

            /// <summary>
            /// The price of the interval, or the plain price for an unknown interval.
            /// </summary>
            public int GetPricePerInterval(string intervalName)
            {
                int price;
                // Lookup is case-sensitive: with intervals {"WEEK": 100} and price 500, "WEEK"
                // costs 100, while "week", "DAY" or null cost 500.
                return intervalName != null && _pricesPerInterval.TryGetValue(intervalName, out price) ? price : Price;
            }

            public string GetLocalizedTitle()
            {
                return AstroLordsLocalization.getFormat("premiumServices_{0}_title", Name);
            }

            public string GetLocalizedDescription()
            {
                return AstroLordsLocalization.getFormat("premiumServices_{0}_description", Name);
            }

            public string GetLocalizedIcon()
            {
                return AstroLordsLocalization.getImageFormat("premiumServices_{0}_icon", Name);
            }
        }

        /// <summary>
        /// Instance is null until a config has been built, which is why each reader here and in
        /// PremiumService checks it.
        /// </summary>
        public static PremiumServicesConfig Instance { get; private set; }

        public static bool ServerWithSubscription { get; private set; }

        public readonly Dictionary<string, PremiumServiceConfig> Configs = new Dictionary<string, PremiumServiceConfig>();

        public PremiumServicesConfig(CommandData data) : base(data)
        {
            Instance = this;
            // The flag is false unless the key is present and true.
            ServerWithSubscription = data.ContainsKey("ServerWithSubscription") && data.GetBool("ServerWithSubscription");
            foreach (CommandData service in ConfigDataReader.ReadObjects(data, "services"))
            {
                var config = new PremiumServiceConfig(service);
                // A later entry with the same name replaces the earlier one.
                Configs[config.Name] = config;
            }
        }

        /// <summary>
        /// The services a pack holds, or the service itself when it is no pack.
        /// </summary>
        public static List<string> GetAllServicesInService(string serviceName)
        {
            PremiumServiceConfig config;
            // A pack named "X" with services [A, B] gives [A, B]; an unknown name, no Instance or
            // an empty list gives a new list holding just the name. The pack case returns the
            // config's own list, so changing the result changes the config.
            if (Instance != null && Instance.Configs.TryGetValue(serviceName, out config) && config.Services.Count > 0)
            {
                return config.Services;
            }
            return new List<string> { serviceName };
        }

        /// <summary>
        /// The service name of a legacy service type: the type's member name.
        /// </summary>
        public static string LegacyServiceTypeToName(AstroLords.Domain.Premium.PremiumServiceType type)
        {
            // An enum value that has no member name gives its number as text.
            return type.ToString();
        }
    }
}
