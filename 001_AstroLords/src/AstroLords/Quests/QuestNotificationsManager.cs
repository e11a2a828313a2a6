/*
 * Keeps a queue of quest ids worth a notification and shows them one popup at a time. OnLogin
 * resets the state, subscribes to quest state changes and queues the eligible active quests.
 * Update is polled and turns the head of the queue into a popup once the popups are ready and none
 * is shown. RemoveQuest drops and dismisses an id, and OnLogout unsubscribes and clears
 * everything.
 */
using System.Collections.Generic;

namespace AstroLords.Quests
{
    /// <summary>
    /// Tells the player, one notification at a time, about shown quests that are new (not yet
    /// viewed) or completed and waiting for their reward, until the player opens or dismisses them.
    /// </summary>
    public static class QuestNotificationsManager
    {
        private const string NotificationPopup = "EventsQuests/QuestNotification";

        /// <summary>
        /// Ids in the order they became worth telling. Consider keeps duplicates out.
        /// </summary>
        private static readonly List<long> _pending = new List<long>();
        /// <summary>
        /// Ids the player dismissed, which aren't queued again until their quest's state changes.
        /// </summary>
        private static readonly HashSet<long> _dismissed = new HashSet<long>();
        /// <summary>
        /// Non-null while a notification is shown. Only RemoveQuest, login and logout clear it, and
        /// until then Update shows nothing new.
        /// </summary>
        private static QuestNotificationView _shownView;
        private static long _shownQuestId;
        private static bool _loggedIn;

        public static void OnLogin()
        {
            _pending.Clear();
            _dismissed.Clear();
            _shownView = null;
            _loggedIn = true;
            // Must be paired with OnLogout, because calling OnLogin twice without a logout
            // subscribes twice.
            QuestsModel.Instance.OnQuestStateChanged += OnQuestStateChanged;
            foreach (QuestModel quest in QuestsModel.Instance.ActiveQuests)
            {
                Consider(quest);
            }
        }

        public static void OnLogout()
        {
            QuestsModel.Instance.OnQuestStateChanged -= OnQuestStateChanged;
            _pending.Clear();
            _dismissed.Clear();
            _shownView = null;
            _loggedIn = false;
        }

        /// <summary>
        /// Shows the next notification once the popups are ready and none is shown.
        /// </summary>
        public static void Update()
        {
            if (!_loggedIn || _pending.Count == 0 || _shownView != null)
            {
                return;
            }
            if (PopUpController.Instance == null || !PopUpController.Instance.PopupsInitedNotBetweenScene)
            {
                return;
            }
            // The id leaves the queue before the lookup, so a quest that no longer exists is
            // dropped and the next one waits for a later Update.
            _shownQuestId = _pending[0];
            _pending.RemoveAt(0);
            if (QuestsModel.Instance.GetQuestById(_shownQuestId) == null)
            {
                return;
            }
            // When the popup has no QuestNotificationView, _shownView stays null and the id isn't
            // queued again.
            _shownView = PopUpController.Instance.showPopUp(NotificationPopup).GetComponent<QuestNotificationView>();
            if (_shownView != null)
            {
                _shownView.Show(_shownQuestId);
            }
        }

        /// <summary>
        /// Drops the quest's notification, closing it when it is the one shown.
        /// </summary>
        public static void RemoveQuest(long questId, string questName)
        {
            _pending.Remove(questId);
            // The id is dismissed even if it was never queued, so Consider ignores it until the
            // quest's state changes.
            _dismissed.Add(questId);
            if (_shownView != null && _shownQuestId == questId)
            {
                _shownView = null;
                PopUpController.Instance.closePopup();
            }
        }

        private static void OnQuestStateChanged(long questId, string questName)
        {
            QuestModel quest = QuestsModel.Instance.GetQuestById(questId);
            if (quest != null)
            {
                // A state change lifts a dismissal. For example, a quest dismissed while new comes
                // back once it is completed.
                _dismissed.Remove(questId);
                Consider(quest);
            }
        }

        private static void Consider(QuestModel quest)
        {
            // For example, a visible, unarchived quest that is already viewed and not Completed
            // isn't told, while a Completed one is told even if viewed.
            bool worthTelling = quest.Visible && !quest.Archieved && ((quest.Viewable && !quest.Viewed) || quest.Status == QuestStatus.Completed);
            if (!worthTelling || _dismissed.Contains(quest.Id) || _pending.Contains(quest.Id) || (_shownView != null && _shownQuestId == quest.Id))
            {
                return;
            }
            _pending.Add(quest.Id);
        }
    }
}
