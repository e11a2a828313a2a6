#pragma warning disable 612, 618

namespace AstroLords.Domain
{
    /// <summary>
    /// One source's share of a summed buff: the buff of a card or skill and that source's title.
    /// </summary>
    public class StatBuffLinkInfo
    {
        public readonly BuffInfo buff;
        public readonly string getTitle;

        public StatBuffLinkInfo(BuffInfo buff, string title)
        {
            this.buff = buff;
            getTitle = title;
        }

        public string getBuffValue
        {
            get { return buff.getBuffValue; }
        }
    }
}
