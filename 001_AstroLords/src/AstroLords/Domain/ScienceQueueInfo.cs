/*
 * A science waiting in the study queue, with the level it will be studied to.
 */
using System;

namespace AstroLords.Domain
{
    [Serializable]
    public class ScienceQueueInfo : BaseScienceInfo
    {
        public readonly ScienceInfo science;

        public ScienceQueueInfo(ScienceInfo science)
            : this(science, science.level)
        {
        }

        public ScienceQueueInfo(ScienceInfo science, int level)
        {
            this.science = science;
            name = science.name;
            this.level = level;
        }

        public override int maxLevel
        {
            get { return science.maxLevel; }
        }
    }
}
