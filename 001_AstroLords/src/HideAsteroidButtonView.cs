/*
 * A premium-service button bound to PremiumServicesConfig.HideAsteroidInRadar; its buy offer
 * passes an empty string, -1 and the BaseId.
 */
using AstroLords.Player;
using AstroLords.Premium;

public class HideAsteroidButtonView : EnablePremiumServiceButton
{
    protected override string GetObservedServiceName()
    {
        return PremiumServicesConfig.HideAsteroidInRadar;
    }

    protected override void ShowBuyProposition()
    {
        PremiumServicesView.ShowBuyLocalServiceProposition(
            string.Empty, PremiumServicesConfig.HideAsteroidInRadar, -1,
            BaseId);
    }
}
