/*
 * Holds the client's quests and tells listeners when they change. UpdateFromServer replaces
 * everything from the ServerReady data. After that, QuestsController calls UpdateQuest,
 * ChangeQuestState and SetQuestViewed through the controllable interface as responses and pushes
 * arrive. Changes to quest state go through FireStateChanged, which notifies observers and raises
 * OnQuestStateChanged. UpdateFromServer only notifies observers, and SetQuestViewed calls no
 * notification here. Quests are found by linear search, in the active list first and then in the
 * archive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Observers;

namespace AstroLords.Quests
{
    /// <summary>
    /// The player's quests: the active ones and the archive of finished ones (one entry per quest
    /// name, counting how often it was claimed or failed), and the values the game keeps for the
    /// quest system ("client data"). Filled from the ServerReady data: {"quests": {"active":
    /// [QuestModel], "archived": [QuestModel], "clientData": {key: number or array}}}.
    /// </summary>
    public class QuestsModel : Observable, IQuestsModelControllable
    {
        private static QuestsModel _instance;

        private readonly List<QuestModel> _activeQuests = new List<QuestModel>();
        /// <summary>
        /// ChangeQuestState adds a quest here only when no entry has the same name.
        /// </summary>
        private readonly List<QuestModel> _archievedQuests = new List<QuestModel>();
        /// <summary>
        /// Values are kept as they came from the server, numbers or ArrayLists.
        /// QuestsController.SaveClientDataOnServer also writes to this dictionary directly.
        /// </summary>
        private readonly Dictionary<string, object> _clientData = new Dictionary<string, object>();

        /// <summary>
        /// Quest id and name of a quest whose state changed.
        /// </summary>
        public event Action<long, string> OnQuestStateChanged;

        public static QuestsModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QuestsModel();
                }
                return _instance;
            }
        }

        public IEnumerable<QuestModel> ActiveQuests
        {
            get { return _activeQuests; }
        }

        public IEnumerable<QuestModel> ArchievedQuests
        {
            get { return _archievedQuests; }
        }

        /// <summary>
        /// This returns the live dictionary, so writes through it change the model without
        /// notifying anyone.
        /// </summary>
        public Dictionary<string, object> ClientData
        {
            get { return _clientData; }
        }

        public void UpdateFromServer(CommandData serverReadyData)
        {
            // All three collections are cleared first, so ServerReady data without "quests" leaves
            // the model empty.
            _activeQuests.Clear();
            _archievedQuests.Clear();
            _clientData.Clear();
            CommandData quests = serverReadyData.GetCommandDataOrNull("quests");
            if (quests != null)
            {
                ReadQuests(quests, "active", _activeQuests);
                ReadQuests(quests, "archived", _archievedQuests);
                CommandData clientData = quests.GetCommandDataOrNull("clientData");
                if (clientData != null)
                {
                    foreach (string key in clientData.GetKeys())
                    {
                        _clientData[key] = clientData.GetRawValue(key);
                    }
                }
            }
            NotifyObservers();
        }

        private static void ReadQuests(CommandData data, string key, List<QuestModel> quests)
        {
            // A missing array adds nothing. The foreach casts each element to CommandData, so an
            // element of another type throws InvalidCastException.
            ArrayList items = data.GetArray(key, null);
            if (items == null)
            {
                return;
            }
            foreach (CommandData item in items)
            {
                quests.Add(new QuestModel(item));
            }
        }

        public QuestModel GetQuestById(long questId)
        {
            QuestModel quest = _activeQuests.Find(q => q.Id == questId);
            // The active list is searched first, so when both lists hold the id, the active quest
            // is returned.
            return quest ?? _archievedQuests.Find(q => q.Id == questId);
        }

        /// <summary>
        /// The active quest of that name, or with includeArchived and no such active quest, its
        /// archive entry.
        /// </summary>
        public QuestModel GetQuestByName(string questName, bool includeArchived)
        {
            QuestModel quest = _activeQuests.Find(q => q.Name == questName);
            if (quest == null && includeArchived)
            {
                quest = _archievedQuests.Find(q => q.Name == questName);
            }
            return quest;
        }

        public List<QuestModel> GetQuestsByName(string questName, bool includeArchived)
        {
            // FindAll returns a new list, so callers may change the result without touching the
            // model.
            List<QuestModel> quests = _activeQuests.FindAll(q => q.Name == questName);
            if (includeArchived)
            {
                quests.AddRange(_archievedQuests.FindAll(q => q.Name == questName));
            }
            return quests;
        }

        /// <summary>
        /// A claimed or failed quest leaves the active list and is counted in its archive entry.
        /// </summary>
        public void ChangeQuestState(long questId, QuestStatus status)
        {
            // Only active quests change state. An id that is only in the archive, or is unknown,
            // is ignored and nothing is notified.
            QuestModel quest = _activeQuests.Find(q => q.Id == questId);
            if (quest == null)
            {
                return;
            }
            quest.ChangeStatus(status);
            if (status == QuestStatus.Claimed || status == QuestStatus.Failed)
            {
                _activeQuests.Remove(quest);
                // Example: quest "A" with id 10 is claimed while the archive already holds "A"
                // with id 3. Quest 10 leaves the active list and entry 3 records the claim.
                // Without an existing entry, quest 10 itself would become the entry.
                QuestModel archived = _archievedQuests.Find(q => q.Name == quest.Name);
                if (archived == null)
                {
                    archived = quest;
                    _archievedQuests.Add(archived);
                }
                archived.AddToArchive(status);
            }
            // The event carries the quest that changed, even when a different archive entry
            // recorded it.
            FireStateChanged(quest);
        }

        public void SetQuestViewed(long questId)
        {
            QuestModel quest = GetQuestById(questId);
            if (quest != null)
            {
                quest.SetViewed();
            }
        }

        public void AddQuest(QuestModel quest)
        {
            // Any active quest with the same id is removed first, so active ids stay unique and
            // the quest moves to the end of the list.
            _activeQuests.RemoveAll(q => q.Id == quest.Id);
            _activeQuests.Add(quest);
            FireStateChanged(quest);
        }

        public void UpdateQuest(long questId, CommandData data)
        {
            QuestModel quest = _activeQuests.Find(q => q.Id == questId);
            if (quest == null)
            {
                // An unknown id, including one that is only in the archive, becomes a new active
                // quest. Its id is read from data, not taken from questId.
                AddQuest(new QuestModel(data));
                return;
            }
            // The status is read before ApplyCommandData and falls back to the current status.
            // Claimed or Failed goes through ChangeQuestState, which archives the quest and fires
            // the notification itself.
            QuestStatus status = data.ContainsKey("status") ? (QuestStatus)data.GetInt("status") : quest.Status;
            quest.ApplyCommandData(data);
            if (status == QuestStatus.Claimed || status == QuestStatus.Failed)
            {
                ChangeQuestState(questId, status);
                return;
            }
            FireStateChanged(quest);
        }

        private void FireStateChanged(QuestModel quest)
        {
            NotifyObservers();
            if (OnQuestStateChanged != null)
            {
                OnQuestStateChanged(quest.Id, quest.Name);
            }
        }
    }
}
