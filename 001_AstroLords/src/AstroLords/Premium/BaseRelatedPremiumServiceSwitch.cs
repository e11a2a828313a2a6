/*
 * Drives a premium-service switch tied to whichever base is currently shown. The service it reads
 * and the purchase it offers are both resolved against BaseView2.ShownBaseId. It observes
 * BaseView2.ShownBaseChanges only while enabled. Awake asserts that a configured service name is
 * of the APPLYABLE_ON_BASE type.
 */
using Assets.Scripts.Base.Logic;
using AstroLords.Player;

namespace AstroLords.Premium
{
    public class BaseRelatedPremiumServiceSwitch : PremiumServiceSwitch
    {
        protected override void Awake()
        {
            base.Awake();
            PremiumServicesConfig.PremiumServiceConfig config;
            // A name with no config entry skips the type assertion entirely; only a known name of
            // another type triggers it.
            if (!PremiumServicesConfig.Instance.Configs.TryGetValue(_serviceName, out config))
            {
                return;
            }
            AppUtils.Assert(config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE, "Wrong prem service name");
        }
    
        protected override void OnEnable()
        {
            base.OnEnable();
            // Registration here and removal in OnDisable keep the subscription alive only while
            // the component is enabled.
            BaseView2.ShownBaseChanges.AddObserver(this);
        }
    
        protected override void OnDisable()
        {
            BaseView2.ShownBaseChanges.RemoveObserver(this);
            base.OnDisable();
        }
    
        protected override DurablePremiumService GetPremService()
        {
            // The as-cast gives null when the shown base has no such service or when that service
            // is not durable.
            return BaseModel.PremiumServices.GetServiceForBase(_serviceName, BaseView2.ShownBaseId) as DurablePremiumService;
        }

        protected override void ShowBuyProposition()
        {
            // Auto-exploration and auto-espionage get their own purchase dialogs; every other name
            // uses the generic local dialog with an empty first argument.
            if (_serviceName == PremiumServicesConfig.AutoExplorationServiceName)
            {
                PremiumServicesView.ShowBuyAutoexplorationServiceProposition(BaseView2.ShownBaseId);
            }
            else if (_serviceName == PremiumServicesConfig.AutoEspionageServiceName)
            {
                PremiumServicesView.ShowBuyAutoespionageServiceProposition(BaseView2.ShownBaseId);
            }
            else
            {
                PremiumServicesView.ShowBuyLocalServiceProposition(string.Empty, _serviceName, BaseView2.ShownBaseId);
            }
        }

    }
}
