/*
 * Holds up to three optional criteria (card types, buff types and a contract name) and tests cards
 * against them. A criterion left null, or a contract name that is null or empty, accepts every
 * card. Contains applies the checks in order and returns false at the first one that fails. The
 * card type list is stored as a ReadonlyList when it is set.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using AstroLords.Cards;
using AstroLords.Domain;

#endregion

public class CardFilter
{
    #region Constructors

    public CardFilter(List<EntityType> cardTypes, StatisticsConfigInfo buffTypes):this(cardTypes, buffTypes, null)
    {
    }

    public CardFilter(List<EntityType> cardTypes, StatisticsConfigInfo buffTypes, string contractDuration)
    {
        this.SetCardTypeFilter(cardTypes);
        this.SetBuffTypeFilter(buffTypes);
        this.SetContractsDurationFilter(contractDuration);
    }

    #endregion

    #region Properties

    public ReadonlyList<EntityType> CardTypes { get; private set; }

    public StatisticsConfigInfo BuffTypes { get; private set; }

    public string ContractDuration { get; private set; }

    #endregion

    #region Methods

    public void SetBuffTypeFilter(StatisticsConfigInfo buffType)
    {
        this.BuffTypes = buffType;
    }

    public void SetCardTypeFilter(List<EntityType> cardTypes)
    {
        if (cardTypes != null)
        {
            // A null list clears the type criterion instead of matching nothing.
            this.CardTypes = new ReadonlyList<EntityType>(cardTypes);
        }
        else
        {
            this.CardTypes = null;
        }
    }

    public void SetContractsDurationFilter(string contractDuration)
    {
        this.ContractDuration = contractDuration;
    }

    public bool Contains(CardModel card)
    {
        if (!this.ContainsByCardType(card.EnhancementCardType))
        {
            return false;
        }

        if (!this.ContainsByBuffTypes(card))
        {
            return false;
        }

        // Cards that are not a ContractModel become null here and always pass the duration check.
        if (!this.ContainsByContractDuration(card as ContractModel))
        {
            return false;
        }

        return true;
    }

    public bool ContainsByCardType(EntityType cardType)
    {
        return (this.CardTypes == null || this.CardTypes.Contains(cardType));
    }

    private bool ContainsByBuffTypes(CardModel card)
    {
        return (this.BuffTypes == null || card.HasBuffsOfType(this.BuffTypes));
    }

    private bool ContainsByContractDuration(ContractModel contractModel)
    {
        // A contract matches when its name equals ContractDuration exactly.
        return (contractModel == null || String.IsNullOrEmpty(this.ContractDuration) || contractModel.name == this.ContractDuration);
    }

    /// <summary>
    /// Unlike ContainsByCardType, a null type list returns false here, so this tells whether the
    /// type is explicitly selected.
    /// </summary>
    public bool ContainsFilterWithCardType(EntityType cardType)
    {
        return this.CardTypes != null && this.CardTypes.Contains(cardType);
    }

    #endregion
}
