/*
 * How the rating opens: {"defaultSortField": "<RatingField>", "defaultFilter": "<RatingFilter>",
 * "defaultAscending": bool}. The player's own choice is kept in the same form (RatingController).
 */
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.UI.Rating
{
    public class RatingConfig : BaseDataConfigInfo
    {
        public readonly RatingField defaultSortField;
        public readonly RatingFilter defaultFilter;
        public readonly bool defaultAscending;

        public RatingConfig(CommandData data) : base(data)
        {
            defaultSortField = ConfigDataReader.ReadEnum(data, "defaultSortField", default(RatingField));
            defaultFilter = ConfigDataReader.ReadEnum(data, "defaultFilter", default(RatingFilter));
            defaultAscending = data.ContainsKey("defaultAscending") && data.GetBool("defaultAscending");
        }
    }
}
