/*
 * A card that works for a limited time (officers and improves): the enhancement plus its "time".
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class TimeEnhancementConfigInfo : EnhancementConfigInfo
    {
        public readonly long time;

        public TimeEnhancementConfigInfo(CommandData data) : base(data)
        {
            time = data.ContainsKey("time") ? data.GetLong("time") : 0L;
        }
    }
}
