using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    /// <summary>A card that starts a quest, named by the quest.</summary>
    public class QuestCardModel : CardModel
    {
        public QuestCardModel(CommandData data)
            : base(data)
        {
        }

        public override EntityType EnhancementCardType
        {
            get { return EntityType.QuestCard; }
        }

        public override string nameKey
        {
            get { return string.Format("CARD_QUESTS_{0}_DESCRIPTION", name); }
        }
    }
}
