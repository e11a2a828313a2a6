/*
 * Holds the display data the sell popup needs for any stored item, and each kind of item is a
 * subclass that fills it in its constructor. The price is not stored: GetPrice asks the shop price
 * config on every call and passes it the whole info object.
 */
using AstroLords.Cards;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using System.Collections.Generic;
using UnityEngine;


using AstroLords.Buffs;



public class SellSlotInfo
{
    /// <summary>
    /// Set from the enhancement config entry keyed by SlotName when Clone runs.
    /// </summary>
    public List<AstroLords.Buffs.BuffConfig> BuffConfigs;

    public SellSlotInfo()
    {

    }
    /// <summary>
    /// Empty here. Each subclass overrides it so that slot.Build(this) is called with the subclass
    /// type and reaches the matching slot overload.
    /// </summary>
    public virtual void Build(StorageSellSlot slot) { }

    public virtual string PopUpTitle { get; set; }
    public virtual int Quantity { get; set; }
    public virtual string SlotName { get; set; }
    public virtual EntityType SlotSubType { get; set; }
    public virtual EntityCategory SlotType { get; set; }
    public virtual string IconName { get; set; }

    public string SlotDescription {get; set;}

    public EntityContainer GetPrice()
    {
        return ShopPricesConfig.GetSellToShopPrice(this);
    }

    public virtual SellSlotInfo Clone()
    {
        // The copy is a plain SellSlotInfo that holds only the seven shared display fields.
        // Subclass data such as buffs or contractInfo is not carried over, and the copy's Build is
        // the empty one.
        SellSlotInfo cardSlot = new SellSlotInfo();
        cardSlot.PopUpTitle = this.PopUpTitle;
        cardSlot.Quantity = this.Quantity;
        cardSlot.SlotName = this.SlotName;
        cardSlot.SlotSubType = this.SlotSubType;
        cardSlot.SlotType = this.SlotType;
        cardSlot.IconName = this.IconName;
        cardSlot.SlotDescription = this.SlotDescription;

        EnhancementConfigInfo config = AppFacade.ConfigController.enhancementConfigByKey(this.SlotName);
        if (config != null)
            this.BuffConfigs = config.BuffsConfig;
        return cardSlot;

    }
}
