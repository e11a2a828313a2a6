using System;
using AstroLords.Commands;
using AstroLords.UI.Premium;

namespace AstroLords.Services
{
    /// <summary>
    /// The older premium purchase: buying a premium account for an interval. Listeners hear when
    /// a purchase succeeds and when the premium services are loaded.
    /// </summary>
    public class PremiumServiceOld : BaseService<PremiumServiceOld>
    {
        public static event Action OnLoadPremiumServices;
        public static event Action<PremiumPopUpData> OnBuyPremiumService;

        public override void OnLogin()
        {
            base.OnLogin();
            if (OnLoadPremiumServices != null)
            {
                OnLoadPremiumServices();
            }
        }

        public void buyPremiumAccount(string serviceName, string intervalName, int baseId, int generalId, bool autoprolong)
        {
            var premiumData = new PremiumPopUpData(serviceName, intervalName, baseId, generalId, autoprolong);
            Command.ExecuteWithUIResponder(new BuyPremiumAccountCommand(intervalName, premiumData))
                .AddResponder<BuyPremiumAccountCommandResponse>(OnBuyPremiumAccountResponse);
        }

        private void OnBuyPremiumAccountResponse(BuyPremiumAccountCommandResponse response)
        {
            if (OnBuyPremiumService != null)
            {
                OnBuyPremiumService(response.getCommand.premiumData);
            }
        }
    }
}
