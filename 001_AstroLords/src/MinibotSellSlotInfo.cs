/*
 * Describes the player's repair bots for the sell popup: Minibot category and subtype, the given
 * count as quantity, a fixed icon, and the fixed name "minibot" where microchips use an empty
 * name.
 */
using AstroLords.Domain;

public class MinibotSellSlotInfo : SellSlotInfo
{
    public MinibotSellSlotInfo(int count)
    {
        Quantity = count;
        SlotType = EntityCategory.Minibot;
        SlotSubType = EntityType.Minibot;
        IconName = "minibot_icon_big";
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_MINIBOT_TITLE");
        SlotName = "minibot";
        SlotDescription = AstroLordsLocalization.getValue("SHOP_MINIBOT_TITLE");
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
