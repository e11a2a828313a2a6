/*
 * An artifact card: its type is always Artifact, it can always be equipped, it reads a config by
 * name, and it reports Duration 0.
 */
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    /// <summary>An artifact card: it carries buffs and never runs out.</summary>
    public class ArtefactModel : CardModel
    {
        public ArtefactModel(int id, string name)
            : base(id, name)
        {
        }

        public ArtefactModel(CommandData data)
            : base(data)
        {
        }

        public override EntityType EnhancementCardType
        {
            get { return EntityType.Artifact; }
        }

        public override long Duration
        {
            get { return 0; }
        }

        public override bool CanBeEquipped
        {
            get { return true; }
        }

        protected override bool HasConfig
        {
            get { return true; }
        }

        /// <summary>
        /// Built from the card name, e.g. name N gives "artifacts_N_description".
        /// </summary>
        public override string nameKey
        {
            get { return string.Format("artifacts_{0}_description", name); }
        }
    }
}
