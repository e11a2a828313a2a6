/*
 * A premium-service button bound to the auto-equip starbase service; its buy offer passes an empty
 * string, -1 and the BaseId rather than a lord id.
 */
using AstroLords.Player;
using AstroLords.Premium;

public class AutoequipStarbaseButtonView : EnablePremiumServiceButton
{
    protected override string GetObservedServiceName()
    {
        return PremiumServicesConfig.AutoEquipStarbaseServiceName;
    }

    protected override void ShowBuyProposition()
    {
        PremiumServicesView.ShowBuyLocalServiceProposition(
            string.Empty, 
            PremiumServicesConfig.AutoEquipStarbaseServiceName, 
            -1,
            BaseId);
    }
}
