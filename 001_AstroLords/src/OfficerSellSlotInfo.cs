/*
 * Describes one officer card for the sell popup. Subtype, name, icon, cover and title come from
 * the card model, and buffs and a time value are then read from two config tables keyed by the
 * officer's name. Build passes the object to the storage slot overload for officers.
 */
using AstroLords.Cards;
using System;
using System.Collections.Generic;
using UnityEngine;


using AstroLords.Domain;


public class OfficerSellSlotInfo : SellSlotInfo
{
    public OfficerSellSlotInfo(CardModel info)
    {
        SlotType = EntityCategory.Card;
        SlotSubType = info.EnhancementCardType;
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_OFFICER_TITLE");

        SlotName = info.getName;
        IconName = info.icon;
        SlotDescription = info.title;

        // Both this lookup and the time lookup below use SlotName, so SlotName must be assigned
        // from the card before them.
        buffs = AppFacade.ConfigController.enhancementConfigByKey(SlotName).buffs;
        cardCoverType = info.cardCoverType;
        time = AppFacade.ConfigController.timeEnhancementConfigByKey(SlotName).time;
        cardType = info.EnhancementCardType;
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }

    [Obsolete]
    public List<BuffInfo> buffs;

    public CardCoverType cardCoverType;
    public long time;
    public EntityType cardType;
}
