/*
 * Keeps a list of news items ordered newest first, as a static instance replaced by Create and
 * dropped by Destroy, and notifies observers after every change. An item's origin is looked up by
 * its id in a set of mail ids, so any item whose id is in that set counts as from mail, whichever
 * call added it.
 */
using System.Collections.Generic;
using AstroLords.Observers;

namespace AstroLords.News
{
    /// <summary>
    /// The news of the logged-in player, newest first: letters of the news mailbox and robbery
    /// events. Exists from login to logout.
    /// </summary>
    public class NewsModel : Observable
    {
        public static NewsModel Instance { get; private set; }

        private readonly List<NewsItemModel> _news = new List<NewsItemModel>();
        private readonly HashSet<string> _fromMail = new HashSet<string>();

        public static void Create()
        {
            Instance = new NewsModel();
        }

        public static void Destroy()
        {
            if (Instance != null)
            {
                // Clears the observers of the old instance so that it no longer calls them.
                Instance.ClearObservers();
            }
            Instance = null;
        }

        public IEnumerable<NewsItemModel> News
        {
            get { return _news; }
        }

        public void Clear()
        {
            _news.Clear();
            _fromMail.Clear();
            NotifyObservers();
        }

        public void Add(NewsItemModel news, bool fromMail)
        {
            // Inserts before the first strictly older item. Given dates 300, 200 and 100, a new
            // 200 finds index 2 and lands between the old 200 and 100; an item with no older entry
            // goes at the end.
            int index = _news.FindIndex(n => n.Date < news.Date);
            _news.Insert(index < 0 ? _news.Count : index, news);
            if (fromMail)
            {
                _fromMail.Add(news.Id);
            }
            NotifyObservers();
        }

        public bool UnviewedExist
        {
            get { return _news.Exists(n => !n.Viewed); }
        }

        public NewsItemModel GetNews(string id)
        {
            return _news.Find(n => n.Id == id);
        }

        /// <summary>
        /// The news with that id among those from the mailbox, or among those from events.
        /// </summary>
        public NewsItemModel GetNews(string id, bool fromMail)
        {
            return _news.Find(n => n.Id == id && _fromMail.Contains(n.Id) == fromMail);
        }

        public int NewsCount(bool fromMail)
        {
            return _news.FindAll(n => _fromMail.Contains(n.Id) == fromMail).Count;
        }

        public void SetNewsViewed(string id)
        {
            NewsItemModel news = GetNews(id);
            // Unknown ids and already viewed items return without notifying, so observers hear
            // only real changes.
            if (news == null || news.Viewed)
            {
                return;
            }
            news.Viewed = true;
            NotifyObservers();
        }
    }
}
