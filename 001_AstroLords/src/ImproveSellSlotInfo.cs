/*
 * Describes one upgrade card for the sell popup. Subtype, name, icon and cover come from the card
 * model, and the buff list comes from the enhancement config entry keyed by the card's name.
 */
using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Domain;

public class ImproveSellSlotInfo : SellSlotInfo
{
    public ImproveSellSlotInfo(CardModel info)
    {
        SlotType = EntityCategory.Card;
        SlotSubType = info.EnhancementCardType;
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_IMPROVE_TITLE");

        SlotDescription = AstroLordsLocalization.getValue(info.nameKey);
        IconName = info.icon;
        SlotName = info.name;

        // This must run after SlotName is set, because SlotName is the lookup key.
        buffs = AppFacade.ConfigController.enhancementConfigByKey(SlotName).buffs;
        cardCoverType = info.cardCoverType;
        cardType = info.EnhancementCardType;
        Quantity = 1;
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }

    public List<BuffInfo> buffs;
    public CardCoverType cardCoverType;
    public long time;
    public EntityType cardType;
}
