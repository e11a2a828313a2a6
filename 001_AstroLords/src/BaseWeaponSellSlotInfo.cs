/*
 * Describes one stack of stored ammunition for the sell popup. It fills the name, description and
 * icon from localization keys built from the weapon config's type name, and Build hands the object
 * to a storage slot.
 */
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

public class BaseWeaponSellSlotInfo : SellSlotInfo
{
    public BaseWeaponSellSlotInfo(EntityType subType, int quantity)
    {
        SlotType = EntityCategory.Shell;
        SlotSubType = subType;

        // SlotSubType is assigned first because this config lookup is keyed by it.
        var config = WeaponConfig.Instance.GetConfig(SlotSubType);

        SlotDescription = AstroLordsLocalization.getFormat("weapons_{0}_description", Entity.EntityTypeToName(config.type));
        SlotName = AstroLordsLocalization.getFormat("weapons_{0}_name", Entity.EntityTypeToName(config.type));
        IconName = AstroLordsLocalization.getImageFormat("weapons_{0}_picture", Entity.EntityTypeToName(config.type));
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_PATRON_TITLE");
        Quantity = quantity;
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
