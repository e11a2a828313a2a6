/*
 * Describes the player's microchip stock for the sell popup: Minibot category with the Microchip
 * subtype, the given count as quantity, a fixed icon and an empty name.
 */
using AstroLords.Domain;

public class MicrochipSellSlotInfo : SellSlotInfo
{
    public MicrochipSellSlotInfo(int count)
    {
        Quantity = count;
        SlotType = EntityCategory.Minibot;
        SlotSubType = EntityType.Microchip;
        IconName = "microchip_ico";
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_MICROCHIP_TITLE");
        SlotName = string.Empty;
        SlotDescription = AstroLordsLocalization.getValue("SHOP_MICROCHIP_TITLE");
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
