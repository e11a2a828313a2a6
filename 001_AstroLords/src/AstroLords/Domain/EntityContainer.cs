using System.Collections;
using System.Collections.Generic;
using System.Text;
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Domain
{
    /// <summary>
    /// A bundle of entities: counts per type (resources, currencies, shells...) and cards. Prices,
    /// rewards, robbed goods and the player's own storage are kept in it. The server sends it as
    /// {"<entity name>": count, ..., "<card type name>": [{"id", "name", "duration"}, ...]}.
    /// A count that drops to zero leaves the container.
    /// </summary>
    public class EntityContainer
    {
        private readonly Dictionary<EntityType, int> _quantities = new Dictionary<EntityType, int>();
        private readonly CardsHolder _identifiables = new CardsHolder();

        /// <param name="deserializeIdentifyables">Unused here (nothing is read); kept for the callers that build an empty container.</param>
        public EntityContainer(bool deserializeIdentifyables)
        {
        }

        public EntityContainer(Dictionary<EntityType, int> quantities)
        {
            if (quantities == null)
            {
                return;
            }
            foreach (KeyValuePair<EntityType, int> pair in quantities)
            {
                SetQuantityInEntityType(pair.Key, pair.Value);
            }
        }

        public EntityContainer(CommandData data)
            : this(data, true, false)
        {
        }

        /// <param name="deserializeIdentifyables">Whether the cards in the data are read.</param>
        /// <param name="identifyablesInUse">Whether durable cards read start counting their time down.</param>
        public EntityContainer(CommandData data, bool deserializeIdentifyables, bool identifyablesInUse)
        {
            if (data == null)
            {
                return;
            }
            foreach (string key in data.GetKeys())
            {
                object value = data.GetRawValue(key);
                if (value == null || value is CommandData)
                {
                    continue;
                }
                EntityType type = Entity.NameToEntityType(key);
                if (type == EntityType.None || type == EntityType.Unknown)
                {
                    continue;
                }
                var cards = value as ArrayList;
                if (cards == null)
                {
                    Add(type, data.GetInt(key));
                }
                else if (deserializeIdentifyables)
                {
                    foreach (object cardData in cards)
                    {
                        var cardCommandData = cardData as CommandData;
                        if (cardCommandData != null)
                        {
                            _identifiables.Add(CardModel.CreateCard(type, cardCommandData, identifyablesInUse));
                        }
                    }
                }
            }
        }

        /// <summary>The counts themselves, not a copy.</summary>
        public Dictionary<EntityType, int> Quantities
        {
            get { return _quantities; }
        }

        /// <summary>The cards themselves, not a copy.</summary>
        public CardsHolder Identifiables
        {
            get { return _identifiables; }
        }

        public int Deuterium
        {
            get { return GetQuantityInEntityType(EntityType.Deuterium); }
        }

        public int Tritium
        {
            get { return GetQuantityInEntityType(EntityType.Tritium); }
        }

        public int Credits
        {
            get { return GetQuantityInEntityType(EntityType.Credits); }
        }

        public bool IsEmpty
        {
            get { return _quantities.Count == 0 && _identifiables.Count == 0; }
        }

        public bool ContainsEntityType(EntityType type)
        {
            return _quantities.ContainsKey(type);
        }

        public int GetQuantityInEntityType(EntityType type)
        {
            int quantity;
            return _quantities.TryGetValue(type, out quantity) ? quantity : 0;
        }

        public void SetQuantityInEntityType(EntityType type, int quantity)
        {
            if (quantity == 0)
            {
                _quantities.Remove(type);
            }
            else
            {
                _quantities[type] = quantity;
            }
        }

        public void Add(EntityType type, int quantity)
        {
            SetQuantityInEntityType(type, GetQuantityInEntityType(type) + quantity);
        }

        public void Subtract(EntityType type, int quantity)
        {
            SetQuantityInEntityType(type, GetQuantityInEntityType(type) - quantity);
        }

        public int GetQuantityByCategory(EntityCategory category)
        {
            int sum = 0;
            foreach (KeyValuePair<EntityType, int> pair in _quantities)
            {
                if (Entity.EntityTypeToCategory(pair.Key) == category)
                {
                    sum += pair.Value;
                }
            }
            return sum;
        }

        public int GetSumQuantity()
        {
            int sum = 0;
            foreach (int quantity in _quantities.Values)
            {
                sum += quantity;
            }
            return sum;
        }

        /// <summary>The count of the only type held; 0 when there are none or several.</summary>
        public int ReturnQuantityIfOneKey()
        {
            if (_quantities.Count != 1)
            {
                return 0;
            }
            foreach (int quantity in _quantities.Values)
            {
                return quantity;
            }
            return 0;
        }

        /// <summary>The only type held; EntityType.None when there are none or several.</summary>
        public EntityType ReturnQuantityTypeIfOneKey()
        {
            if (_quantities.Count != 1)
            {
                return EntityType.None;
            }
            foreach (EntityType type in _quantities.Keys)
            {
                return type;
            }
            return EntityType.None;
        }

        /// <summary>What a price costs in the currency.</summary>
        public int GetPriceInCurrency(CurrencyType currency)
        {
            return GetQuantityInEntityType(CurrencyTypeToEntityType(currency));
        }

        /// <summary>Multiplies every count, rounding up with roundUp and down otherwise.</summary>
        public void Multiply(float factor, bool roundUp)
        {
            foreach (EntityType type in new List<EntityType>(_quantities.Keys))
            {
                float value = _quantities[type] * factor;
                SetQuantityInEntityType(type, roundUp ? Mathf.CeilToInt(value) : Mathf.FloorToInt(value));
            }
        }

        /// <summary>A copy with its own counts and card list; the cards themselves are shared.</summary>
        public EntityContainer Clone()
        {
            var clone = new EntityContainer(_quantities);
            foreach (CardModel card in _identifiables)
            {
                clone._identifiables.Add(card);
            }
            return clone;
        }

        /// <summary>Whether the current player has every count of this container on the base shown.</summary>
        public bool PlayerHasEnough()
        {
            PlayerModel player = PlayerModel.CurrPlayer;
            return player != null && PlayerHasEnough(BaseView2.ShownBaseId, player.Id);
        }

        /// <summary>Whether the player has every count of this container (on the base, for what bases hold).</summary>
        public bool PlayerHasEnough(long baseId, long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player == null)
            {
                return false;
            }
            foreach (KeyValuePair<EntityType, int> pair in _quantities)
            {
                if (player.EntitiesCount(pair.Key, baseId) < pair.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Gives the counts and cards to the player; counts that bases hold go to the base.</summary>
        public void AddToPlayer(long baseId, long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player == null)
            {
                return;
            }
            player.StartResourceBatchChange();
            foreach (KeyValuePair<EntityType, int> pair in new List<KeyValuePair<EntityType, int>>(_quantities))
            {
                player.AddToEntitiesCount(pair.Key, pair.Value, baseId);
            }
            player.EndResourceBatchChange();

            player.StartIdentifiablesBatchChange();
            foreach (CardModel card in _identifiables)
            {
                player.AddCard(card);
            }
            player.EndIdentifiablesBatchChange();
        }

        public void SubtractFromPlayer(long baseId, long playerId)
        {
            SubtractFromPlayer(baseId, playerId, true);
        }

        /// <summary>
        /// Takes the counts from the player (or the base). With notify the observers hear of each
        /// change as it is made, otherwise once when all are made.
        /// </summary>
        public void SubtractFromPlayer(long baseId, long playerId, bool notify)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player == null)
            {
                return;
            }
            if (!notify)
            {
                player.StartResourceBatchChange();
            }
            foreach (KeyValuePair<EntityType, int> pair in new List<KeyValuePair<EntityType, int>>(_quantities))
            {
                player.SubtractFromEntitiesCount(pair.Key, pair.Value, baseId);
            }
            if (!notify)
            {
                player.EndResourceBatchChange();
            }
        }

        /// <summary>
        /// Sets the player's counts of the types held here (counts that bases hold are set on the
        /// base; with no base they are skipped) and, with setIdentifyables, replaces the player's
        /// cards by these.
        /// </summary>
        public void SetToPlayer(long baseId, long playerId, bool setIdentifyables)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player == null)
            {
                return;
            }
            player.StartResourceBatchChange();
            foreach (KeyValuePair<EntityType, int> pair in new List<KeyValuePair<EntityType, int>>(_quantities))
            {
                if (!Entity.IsUserStorable(pair.Key) && player.GetBaseModel(baseId) == null)
                {
                    Debug.LogWarning(pair.Key + " is kept on a base, but no base " + baseId + " to set it on");
                    continue;
                }
                player.ChangeEntitiesCount(pair.Key, pair.Value, baseId);
            }
            player.EndResourceBatchChange();

            if (!setIdentifyables)
            {
                return;
            }
            player.StartIdentifiablesBatchChange();
            player.ResetIdentifyables();
            foreach (CardModel card in _identifiables)
            {
                player.AddCard(card);
            }
            player.EndIdentifiablesBatchChange();
        }

        public static EntityType CurrencyTypeToEntityType(CurrencyType currency)
        {
            switch (currency)
            {
                case CurrencyType.DEUTERIUM:
                    return EntityType.Deuterium;
                case CurrencyType.TRITIUM:
                    return EntityType.Tritium;
                case CurrencyType.CREDITS:
                    return EntityType.Credits;
                default:
                    return EntityType.None;
            }
        }

        public static EntityType CurrencyTypeToDiscountEntityType(CurrencyType currency)
        {
            switch (currency)
            {
                case CurrencyType.DEUTERIUM:
                    return EntityType.DeuteriumDiscount;
                case CurrencyType.TRITIUM:
                    return EntityType.TritiumDiscount;
                case CurrencyType.CREDITS:
                    return EntityType.CreditsDiscount;
                default:
                    return EntityType.None;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder("[EntityContainer:");
            foreach (KeyValuePair<EntityType, int> pair in _quantities)
            {
                sb.AppendFormat(" {0}={1}", Entity.EntityTypeToName(pair.Key), pair.Value);
            }
            foreach (CardModel card in _identifiables)
            {
                sb.Append(' ').Append(card);
            }
            return sb.Append(']').ToString();
        }
    }
}
