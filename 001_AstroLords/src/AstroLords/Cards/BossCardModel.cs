using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    /// <summary>A card that opens a boss fight: {"id", "name", "level", "tritium"}.</summary>
    public class BossCardModel : CardModel
    {
        public readonly int level;
        public readonly int tritium;

        public BossCardModel(CommandData data)
            : base(data)
        {
            level = data.GetInt("level", 0);
            tritium = data.GetInt("tritium", 0);
        }

        public override EntityType EnhancementCardType
        {
            get { return EntityType.Boss; }
        }

        /// <summary>A boss card is shown by its level.</summary>
        public override string title
        {
            get { return level.ToString(); }
        }

        public override string nameKey
        {
            get { return "weapons_BOSSS_BOSS_DESCRIPTION"; }
        }

        public override string icon
        {
            get { return AtlasManager.GetEntityPicName(EntityType.Boss); }
        }
    }
}
