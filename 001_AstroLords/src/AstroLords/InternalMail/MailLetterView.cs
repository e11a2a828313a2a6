/*
 * Renders a single mail letter into optional UI widgets and supplies static helpers that swap
 * administration texts and sender names for localized strings. A letter counts as from the
 * administration when its username, upper-cased, equals the constant; its text is then treated as
 * a localization key. Each widget is skipped when it is unassigned, so a prefab may leave any of
 * them out.
 */
using UnityEngine;

namespace AstroLords.InternalMail
{
    /// <summary>
    /// One letter of a dialog. Letters of the administration carry localization keys instead of
    /// texts, and its name is shown localized too.
    /// </summary>
    public class MailLetterView : MonoBehaviour
    {
        private const string Administration = "ADMINISTRATION";

        [SerializeField]
        private UILabel _text;
        [SerializeField]
        private UILabel _date;
        [SerializeField]
        private AvatarView _sender;
        [SerializeField]
        private GameObject _incomingParent;
        [SerializeField]
        private GameObject _outgoingParent;
        [SerializeField]
        private GameObject _notViewedParent;

        public static bool MessageShouldBeLocalized(string username)
        {
            // ToUpper makes the match case-insensitive, so "Administration" also matches. Null or
            // empty names never match.
            return !string.IsNullOrEmpty(username) && username.ToUpper() == Administration;
        }

        public static string LocalizeIfNeeded(string username, string text)
        {
            return MessageShouldBeLocalized(username) ? AstroLordsLocalization.getValue(text) : text;
        }

        public static string LocalizeSenderIfNeeded(string username)
        {
            return MessageShouldBeLocalized(username) ? AstroLordsLocalization.getValue(username) : username;
        }

        public void Show(LetterModel letter)
        {
            if (_text != null)
            {
                _text.text = letter.LocalizedText;
            }
            if (_date != null)
            {
                _date.text = DateUtils.getDateWithTime(letter.TimeStamp);
            }
            if (_sender != null)
            {
                // An incoming letter shows its sender, localized if needed; an outgoing letter
                // shows the current player as its author.
                _sender.SetUser(letter.Incoming ? LocalizeSenderIfNeeded(letter.Username) : Player.PlayerModel.CurrPlayerName);
            }
            if (_incomingParent != null)
            {
                _incomingParent.SetActive(letter.Incoming);
            }
            if (_outgoingParent != null)
            {
                _outgoingParent.SetActive(!letter.Incoming);
            }
            if (_notViewedParent != null)
            {
                // The unread marker stays visible only while the letter has not been viewed.
                _notViewedParent.SetActive(!letter.Viewed);
            }
        }
    }
}
