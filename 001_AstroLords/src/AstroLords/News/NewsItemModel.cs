/*
 * Holds one news item's data; every field except Viewed is readonly and set once by the
 * constructor.
 */
using System.Collections.Generic;

namespace AstroLords.News
{
    /// <summary>
    /// One piece of news: its texts, date, the replays it links (id, name and battle decorations of
    /// each), its pictures and the player whose profile it links.
    /// </summary>
    public class NewsItemModel
    {
        public readonly string Text;
        public readonly string Title;
        public readonly long Date;
        public readonly string Id;
        /// <summary>
        /// The three replay lists line up by index. NewsView reads only the first id and the first
        /// name.
        /// </summary>
        public readonly List<string> ReplayIds;
        public readonly List<string> ReplayNames;
        public readonly List<string> ReplayDecorations;
        public readonly ConfigurableSprite IcoInList;
        public readonly ConfigurableSprite IcoInText;
        public readonly ConfigurableSprite IcoBig;
        public readonly string ProfileUsername;
        /// <summary>
        /// Left mutable so NewsModel.SetNewsViewed can mark the item as viewed in place.
        /// </summary>
        public bool Viewed;

        public NewsItemModel(string text, string title, long date, bool viewed, string id,
            List<string> replayIds, List<string> replayNames, List<string> replayDecorations,
            ConfigurableSprite icoInList, ConfigurableSprite icoInText, ConfigurableSprite icoBig, string profileUsername)
        {
            Text = text;
            Title = title;
            Date = date;
            Viewed = viewed;
            Id = id;
            // Null lists become empty ones, so readers can check Count or index after a Count test
            // without a null check.
            ReplayIds = replayIds ?? new List<string>();
            ReplayNames = replayNames ?? new List<string>();
            ReplayDecorations = replayDecorations ?? new List<string>();
            IcoInList = icoInList;
            IcoInText = icoInText;
            IcoBig = icoBig;
            ProfileUsername = profileUsername;
        }
    }
}
