/*
 * A premium-service button bound to the auto-equip minibots service; its buy offer passes an empty
 * string, -1 and the LordId.
 */
using AstroLords.Player;
using AstroLords.Premium;

public class AutoEquipMinibotsButtonView : EnablePremiumServiceButton
{
    protected override string GetObservedServiceName()
    {
        return PremiumServicesConfig.AutoEquipMinibotsServiceName;
    }

    protected override void ShowBuyProposition()
    {
        PremiumServicesView.ShowBuyLocalServiceProposition(
            string.Empty, 
            PremiumServicesConfig.AutoEquipMinibotsServiceName, 
            -1,
            LordId);
    }
}
