/*
 * Models an improve card whose time runs only while it is in use. Both constructors pass straight
 * to DurableCardModel, and the class adds only its card type and a description key built from the
 * card's name.
 */
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    public class ImproveModel : DurableCardModel
    {
        public ImproveModel(int id, string name, long duration, long endTime, bool inUse)
            : base(id, name, duration, endTime, inUse)
        {
        }

        public ImproveModel(CommandData data, bool inUse)
            : base(data, inUse)
        {
        }

        public override EntityType EnhancementCardType
        {
            get { return EntityType.Improve; }
        }

        public override string nameKey
        {
            get { return string.Format("improves_{0}_description", name); }
        }
    }
}
