using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    /// <summary>
    /// A surprise box shown among the cards; the player holds surprises as a count, so each one
    /// shown has no id of its own.
    /// </summary>
    public class SurprizeCardModel : CardModel
    {
        public SurprizeCardModel()
            : base(-1, string.Empty)
        {
        }

        public SurprizeCardModel(CommandData data)
            : base(data)
        {
        }

        public override EntityType EnhancementCardType
        {
            get { return EntityType.Surprise; }
        }

        public override string nameKey
        {
            get { return "weapons_SURPRISE_DESCRIPTION"; }
        }

        public override string icon
        {
            get { return AtlasManager.GetEntityPicName(EntityType.Surprise); }
        }
    }
}
