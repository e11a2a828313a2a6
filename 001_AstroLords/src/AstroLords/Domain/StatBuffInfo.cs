using System.Collections.Generic;

#pragma warning disable 612, 618

namespace AstroLords.Domain
{
    /// <summary>
    /// One buffed parameter summed over all the sources that buff it the same way (as an addition
    /// or as a multiplier), with each source's share in links.
    /// </summary>
    public class StatBuffInfo : BuffInfo
    {
        public readonly List<StatBuffLinkInfo> links = new List<StatBuffLinkInfo>();

        public StatBuffInfo(BuffInfo first) : base(first)
        {
            buffValue = 0f;
        }

        public void AddLink(BuffInfo buff, string title)
        {
            buffValue += buff.buffValue;
            links.Add(new StatBuffLinkInfo(buff, title));
        }

        public string statisticsCategoryPicture
        {
            get { return statisticsCategory != null ? statisticsCategory.picture : string.Empty; }
        }
    }
}
