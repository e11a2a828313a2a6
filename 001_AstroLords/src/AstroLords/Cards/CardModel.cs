using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Shop;
using UnityEngine;

namespace AstroLords.Cards
{
    /// <summary>
    /// One card the player owns: {"id", "name", "duration"} from the server. The name is the key of
    /// the card's config (officers, improves and artifacts carry buffs there) and of its texts.
    /// </summary>
    public abstract class CardModel
    {
        public readonly int id;
        public readonly string name;

        protected CardModel(int id, string name)
        {
            this.id = id;
            this.name = name ?? string.Empty;
        }

        protected CardModel(CommandData data)
            : this(data.GetInt("id", -1), data.GetString("name", string.Empty))
        {
        }

        protected CardModel(CardModel other)
            : this(other.id, other.name)
        {
        }

        /// <summary>
        /// Builds the card of the type from its data; durable cards count their time down from
        /// now when inUse. Null for a type that is not a card.
        /// </summary>
        public static CardModel CreateCard(EntityType type, CommandData data, bool inUse)
        {
            switch (type)
            {
                case EntityType.Officer:
                    return new OfficerModel(data, inUse);
                case EntityType.Improve:
                    return new ImproveModel(data, inUse);
                case EntityType.Artifact:
                    return new ArtefactModel(data);
                case EntityType.Contract:
                    return new ContractModel(data);
                case EntityType.Boss:
                    return new BossCardModel(data);
                case EntityType.QuestCard:
                    return new QuestCardModel(data);
                case EntityType.Surprise:
                    return new SurprizeCardModel(data);
                default:
                    Debug.LogError("Entity type " + type + " is not a card");
                    return null;
            }
        }

        public abstract EntityType EnhancementCardType { get; }

        public virtual CardModel Clone()
        {
            return (CardModel)MemberwiseClone();
        }

        public string getName
        {
            get { return name; }
        }

        /// <summary>Remaining time in milliseconds; -1 for a card that doesn't expire.</summary>
        public virtual long Duration
        {
            get { return -1L; }
        }

        /// <summary>Whether the card can be put on a lord or a starbase.</summary>
        public virtual bool CanBeEquipped
        {
            get { return false; }
        }

        public virtual string title
        {
            get { return ShopIdentifiableLot.GetLocalizedName(EnhancementCardType, name); }
        }

        /// <summary>The localization key of the card's description.</summary>
        public virtual string nameKey
        {
            get { return Entity.EntityTypeToName(EnhancementCardType) + "_DESCRIPTION"; }
        }

        public virtual string icon
        {
            get { return AtlasManager.GetIdentifyableEntityPicName(EnhancementCardType, name); }
        }

        public virtual string SpriteName
        {
            get { return icon; }
        }

        /// <summary>The card's config, for officers, improves and artifacts; null otherwise.</summary>
        public EnhancementConfigInfo config
        {
            get
            {
                if (!HasConfig || string.IsNullOrEmpty(name))
                {
                    return null;
                }
                return ConfigController.Instance.enhancementConfigByKey(name);
            }
        }

        protected virtual bool HasConfig
        {
            get { return false; }
        }

        public CardCoverType cardCoverType
        {
            get
            {
                EnhancementConfigInfo cardConfig = config;
                return cardConfig != null ? cardConfig.cardCoverType : CardCoverType.EMPTY;
            }
        }

        public string CardCoverSprite
        {
            get { return AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", cardCoverType.ToString()); }
        }

        public bool HasBuffs
        {
            get
            {
                EnhancementConfigInfo cardConfig = config;
                return cardConfig != null && cardConfig.BuffsConfig.Count > 0;
            }
        }

        /// <summary>Whether one of the card's buffs falls in the statistics category.</summary>
        public bool HasBuffsOfType(StatisticsConfigInfo buffType)
        {
            EnhancementConfigInfo cardConfig = config;
            if (cardConfig == null)
            {
                return false;
            }
            foreach (BuffConfig buff in cardConfig.BuffsConfig)
            {
                if (buff.statisticsCategory == buffType)
                {
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("[{0} id={1} name={2}]", EnhancementCardType, id, name);
        }
    }
}
