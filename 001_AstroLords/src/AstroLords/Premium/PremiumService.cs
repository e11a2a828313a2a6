using Astrolords.Datatypes;
using AstroLords.Observers;

namespace AstroLords.Premium
{
    /// <summary>
    /// One premium service the player has bought: {"id", "name", ...}. What it does is told by its
    /// config, found by name. Observers hear of every change.
    /// </summary>
    public class PremiumService : Observable
    {
        public PremiumService(CommandData data)
        {
            Id = data.GetInt("id");
            Name = data.GetString("name");
            IsPromo = data.GetBool("promo", false);
        }

        /// <summary>
        /// The service of the data, of the class its config (or, with no config, its data) calls
        /// for: durable services end in time, some hold to a base or a lord.
        /// </summary>
        public static PremiumService Create(CommandData data)
        {
            string name = data.GetString("name");
            if (name == PremiumServicesConfig.AutoExplorationServiceName)
            {
                return new AutoexplorationModel(data);
            }
            if (name == PremiumServicesConfig.AutoEspionageServiceName)
            {
                return new AutoespionageModel(data);
            }
            PremiumServicesConfig.PremiumServiceConfig config = null;
            if (PremiumServicesConfig.Instance != null)
            {
                PremiumServicesConfig.Instance.Configs.TryGetValue(name, out config);
            }
            if ((config != null && config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE) || data.ContainsKey("baseId"))
            {
                return new BaseRelatedPremiumService(data);
            }
            if ((config != null && config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_GENERAL) || data.ContainsKey("lordId"))
            {
                return new LordRelatedPremiumService(data);
            }
            if ((config != null && config.Durable) || data.ContainsKey("endTime"))
            {
                return new DurablePremiumService(data);
            }
            return new PremiumService(data);
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>Given for a promotion rather than bought.</summary>
        public bool IsPromo { get; private set; }

        /// <summary>The config of the service; null when the configs don't know its name.</summary>
        public PremiumServicesConfig.PremiumServiceConfig Config
        {
            get
            {
                PremiumServicesConfig.PremiumServiceConfig config = null;
                if (PremiumServicesConfig.Instance != null)
                {
                    PremiumServicesConfig.Instance.Configs.TryGetValue(Name, out config);
                }
                return config;
            }
        }

        /// <summary>Whether it works for the player as a whole rather than for one base or lord.</summary>
        public virtual bool IsGlobal
        {
            get
            {
                PremiumServicesConfig.PremiumServiceConfig config = Config;
                return config == null || config.IsGlobal;
            }
        }

        /// <summary>Whether it works now; a service without time works until it is removed.</summary>
        public virtual bool Active
        {
            get { return true; }
        }
    }
}
