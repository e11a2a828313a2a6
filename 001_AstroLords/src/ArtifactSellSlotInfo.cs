/*
 * Holds what a storage sell slot needs to show an enhancement card: it is filled from a CardModel
 * and hands itself to StorageSellSlot, where the static type picks the artifact Build overload.
 */
using AstroLords.Cards;
using AstroLords.Domain;
using System.Collections.Generic;


public class ArtifactSellSlotInfo : SellSlotInfo
{
    public List<BuffInfo> buffs;
    public CardCoverType cardCoverType;
    public long time;
    public EntityType cardType;

    public ArtifactSellSlotInfo()
    {

    }

    public ArtifactSellSlotInfo(CardModel info)
    {
        this.SlotType = EntityCategory.Card;
        this.SlotSubType = info.EnhancementCardType;
        this.PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_ARTIFACT_TITLE");
        this.SlotName = info.getName;
        this.IconName = info.icon;
        this.SlotDescription = AstroLordsLocalization.getValue(info.nameKey);
        // SlotName, set from the card name a few lines up, is the lookup key for the enhancement
        // config, so it must be assigned before this line.
        this.buffs = AppFacade.ConfigController.enhancementConfigByKey(SlotName).buffs;
        this.cardCoverType = info.cardCoverType;
        cardType = info.EnhancementCardType;
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
