/*
 * Holds one mail letter's fixed data and its viewed flag, and notifies observers when the flag is
 * set.
 */
using AstroLords.Observers;

namespace AstroLords.InternalMail
{
    public class LetterModel : Observable
    {
        public readonly string Id;
        public readonly string Username;
        public readonly string Text;
        public readonly long TimeStamp;
        public readonly bool Incoming;
        public bool Viewed { get; private set; }

        /// <summary>
        /// Notifies on every call, even if the letter was already viewed.
        /// </summary>
        public void SetViewed()
        {
            Viewed = true;
            NotifyObservers();
        }

        public LetterModel(string id, string username, string text, long timeStamp, bool incoming, bool viewed)
        {
            Id = id;
            Username = username;
            Text = text;
            TimeStamp = timeStamp;
            Incoming = incoming;
            Viewed = viewed;
        }

        /// <summary>
        /// Recomputed on each read from the sender name and raw text through
        /// MailLetterView.LocalizeIfNeeded.
        /// </summary>
        public string LocalizedText
        {
            get
            {
                return MailLetterView.LocalizeIfNeeded(Username, Text);
            }
        }
    }
}
