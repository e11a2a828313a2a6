/*
 * Describes a single contract for the sell popup, with a fixed quantity of 1, no subtype, an empty
 * name and a fixed icon. It keeps the contract model in contractInfo so the slot that builds it
 * can read the contract's details.
 */
using AstroLords.Cards;

public class ContractSellSlotInfo : SellSlotInfo
{
    public ContractSellSlotInfo(ContractModel info)
    {
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_CONTRACT_TITLE");
        Quantity = 1;
        SlotType = EntityCategory.Card;
        SlotName = string.Empty;
        SlotSubType = EntityType.None;
        IconName = "contract_icon";
        contractInfo = info;
        SlotDescription = AstroLordsLocalization.getValue("SHOP_CONTRACT_TITLE");
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }

    public AstroLords.Cards.ContractModel contractInfo;
}
