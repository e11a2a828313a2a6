/*
 * A premium-service button bound to the auto-equip shells service; its buy offer passes an empty
 * string, -1 and the LordId.
 */
using AstroLords.Player;
using AstroLords.Premium;

public class AutoEquipShellsButtonView : EnablePremiumServiceButton
{
    protected override string GetObservedServiceName()
    {
        return PremiumServicesConfig.AutoEquipShellsServiceName;
    }

    protected override void ShowBuyProposition()
    {
        PremiumServicesView.ShowBuyLocalServiceProposition(
            string.Empty, 
            PremiumServicesConfig.AutoEquipShellsServiceName, 
            -1,
            LordId);
    }
}
