/*
 * Holds one quest's state and merges partial server updates into it. ApplyCommandData overwrites
 * only the fields present in the data and keeps the rest, then notifies observers. ChangeStatus,
 * SetViewed and AddToArchive change the state locally and notify too; ChangeStatus and SetViewed
 * do so only when something changed. Progress bars are kept in a private list and read by index.
 * Titles get the quest's data cells inserted through QuestView.InsertQuestCellsValues.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Observers;

namespace AstroLords.Quests
{
    /// <summary>
    /// One quest of the player, as the server sends it: {"id", "name", "status" (QuestStatus),
    /// "viewed", "archived", "startTime", "expirationTime" (0: no time limit), "claimedCount",
    /// "failedCount", "dataCells": {name: value}, "progressbars": [{"value", "maxValue", "entity",
    /// "title"}], "failingProgressbar": {...}, "reward": QuestReward, "finishNowPrice",
    /// "finishNowDeuteriumPrice" (EntityContainers), "battlePreset", "battleId"}.
    /// Its texts and advisor come from the quests config under its name; a quest without them is
    /// a technical one that the lists don't show.
    /// </summary>
    public class QuestModel : Observable, IQuestModelControllable
    {
        /// <summary>
        /// The prices of finishing the quest at once.
        /// </summary>
        public class QuestConfig
        {
            /// <summary>
            /// Null when the data lacks the key.
            /// </summary>
            private readonly EntityContainer _finishNowPrice;
            private readonly EntityContainer _finishNowDeuteriumPrice;

            public QuestConfig(CommandData data)
            {
                _finishNowPrice = data.ContainsKey("finishNowPrice") ? new EntityContainer(data.GetCommandData("finishNowPrice")) : null;
                _finishNowDeuteriumPrice = data.ContainsKey("finishNowDeuteriumPrice") ? new EntityContainer(data.GetCommandData("finishNowDeuteriumPrice")) : null;
            }

            /// <summary>
            /// The price of finishing the quest now, or null when it can't be bought.
            /// </summary>
            public EntityContainer GetQuestFinishOrFailNowPrice()
            {
                // The plain price wins, and the deuterium price is returned only when there is no
                // plain price.
                return _finishNowPrice ?? _finishNowDeuteriumPrice;
            }

            /// <summary>
            /// The price in deuterium, or null when finishing now doesn't take deuterium.
            /// </summary>
            public EntityContainer GetQuestFinishNowDeuteriumPrice()
            {
                return _finishNowDeuteriumPrice;
            }
        }

        private class Progressbar
        {
            public readonly int Value;
            public readonly int MaxValue;
            public readonly EntityType Entity;
            public readonly string Title;

            public Progressbar(CommandData data)
            {
                Value = data.GetInt("value", 0);
                MaxValue = data.GetInt("maxValue", 0);
                // EntityType.None when the bar names no entity.
                Entity = data.ContainsKey("entity") ? global::Entity.NameToEntityType(data.GetString("entity")) : EntityType.None;
                Title = data.GetString("title", string.Empty);
            }
        }

        /// <summary>
        /// Replaced as a whole whenever an update carries "progressbars".
        /// </summary>
        private readonly List<Progressbar> _progressbars = new List<Progressbar>();
        /// <summary>
        /// Null when the quest has no failing bar. The Failing* properties read it, so they are
        /// only valid while HasFailingProgressbar is true.
        /// </summary>
        private Progressbar _failingProgressbar;
        private QuestReward _reward;

        public long Id { get; private set; }
        public string Name { get; private set; }
        public QuestStatus Status { get; private set; }
        public bool Viewed { get; private set; }
        public bool Archieved { get; private set; }
        public long StartTime { get; private set; }
        public long ExpirationTime { get; private set; }
        public int ClaimedCount { get; private set; }
        public int FailedCount { get; private set; }
        public Dictionary<string, object> DataCells { get; private set; }
        public QuestConfig Config { get; private set; }
        public string BattlePreset { get; private set; }
        public string BattleId { get; private set; }

        public QuestModel(CommandData data)
        {
            ApplyCommandData(data);
        }

        public void ApplyCommandData(CommandData data)
        {
            // Each read passes the current value as its default, so a missing key keeps the old
            // value. On the constructor's call those defaults are 0, null or false.
            Id = data.GetLong("id", Id);
            Name = data.GetString("name", Name);
            // The status arrives as a raw int and is cast to QuestStatus.
            Status = data.ContainsKey("status") ? (QuestStatus)data.GetInt("status") : Status;
            Viewed = data.GetBool("viewed", Viewed);
            Archieved = data.GetBool("archived", Archieved);
            StartTime = data.GetLong("startTime", StartTime);
            ExpirationTime = data.GetLong("expirationTime", ExpirationTime);
            ClaimedCount = data.GetInt("claimedCount", ClaimedCount);
            FailedCount = data.GetInt("failedCount", FailedCount);
            if (data.ContainsKey("dataCells"))
            {
                CommandData cells = data.GetCommandData("dataCells");
                // Cells are replaced, not merged: a cell absent from a new "dataCells" is gone
                // afterwards.
                DataCells = new Dictionary<string, object>();
                foreach (string key in cells.GetKeys())
                {
                    DataCells[key] = cells.GetRawValue(key);
                }
            }
            if (data.ContainsKey("progressbars"))
            {
                _progressbars.Clear();
                foreach (CommandData bar in data.GetArray("progressbars"))
                {
                    _progressbars.Add(new Progressbar(bar));
                }
            }
            if (data.ContainsKey("failingProgressbar"))
            {
                // A present key without an object clears the failing bar, while an absent key
                // keeps it.
                CommandData failing = data.GetCommandDataOrNull("failingProgressbar");
                _failingProgressbar = failing != null ? new Progressbar(failing) : null;
            }
            if (data.ContainsKey("reward"))
            {
                // The reward stays as it was when an update omits it.
                _reward = new QuestReward(data.GetCommandData("reward"));
            }
            // Config is built on the first call even without prices, giving both prices null. It
            // is rebuilt whenever either price key arrives, so an update carrying only one price
            // drops the other.
            if (Config == null || data.ContainsKey("finishNowPrice") || data.ContainsKey("finishNowDeuteriumPrice"))
            {
                Config = new QuestConfig(data);
            }
            BattlePreset = data.GetString("battlePreset", BattlePreset);
            BattleId = data.GetString("battleId", BattleId);
            // Observers are notified once per update, even when nothing changed.
            NotifyObservers();
        }

        public void ChangeStatus(QuestStatus status)
        {
            // Setting the same status again notifies no one.
            if (Status == status)
            {
                return;
            }
            Status = status;
            NotifyObservers();
        }

        public void SetViewed()
        {
            if (Viewed)
            {
                return;
            }
            Viewed = true;
            NotifyObservers();
        }

        /// <summary>
        /// Counts one more finishing of this quest in its archive entry.
        /// </summary>
        public void AddToArchive(QuestStatus status)
        {
            // Claimed raises ClaimedCount, for example from 2 to 3, and Failed raises FailedCount.
            // Any other status only marks the quest archived and sets its status.
            Archieved = true;
            if (status == QuestStatus.Claimed)
            {
                ClaimedCount++;
            }
            else if (status == QuestStatus.Failed)
            {
                FailedCount++;
            }
            Status = status;
            NotifyObservers();
        }

        public QuestViewConfig ViewConfig
        {
            get
            {
                QuestViewConfig config = QuestsConfig.Instance != null ? QuestsConfig.Instance.GetViewConfig(Name) : null;
                if (config != null)
                {
                    return config;
                }
                CommandData data = new CommandData();
                data.SetString("name", Name);
                data.SetString("title", Name);
                return new QuestViewConfig(data);
            }
        }

        public bool Visible
        {
            // A quest without a view config in the quests config is invisible to the lists.
            get { return QuestsConfig.Instance != null && QuestsConfig.Instance.GetViewConfig(Name) != null; }
        }

        public bool Viewable
        {
            get { return Visible && !Archieved; }
        }

        public string LocalizedTitle
        {
            get { return QuestView.InsertQuestCellsValues(this, ViewConfig.Title); }
        }

        public bool IsFinished
        {
            // Completed counts as finished, even before the reward is claimed.
            get { return Status == QuestStatus.Completed || Status == QuestStatus.Claimed || Status == QuestStatus.Failed; }
        }

        /// <summary>
        /// An offered quest that starts once the player accepts it.
        /// </summary>
        public bool CanAcceptToStartTutorialSteps
        {
            get { return Status == QuestStatus.Prestarted && !Archieved; }
        }

        public bool TimeCapped
        {
            // An ExpirationTime of 0 means no time limit.
            get { return ExpirationTime > 0; }
        }

        public bool BattleExists
        {
            get { return !string.IsNullOrEmpty(BattleId); }
        }

        public QuestReward GetQuestRewards()
        {
            return _reward;
        }

        public bool TryGetDataCellStringValue(string key, out string value)
        {
            object cell;
            // A missing cell table, a missing key or a null value gives false and an empty string.
            if (DataCells == null || !DataCells.TryGetValue(key, out cell) || cell == null)
            {
                value = string.Empty;
                return false;
            }
            value = cell.ToString();
            return true;
        }

        /// <summary>
        /// The cell as a number; 0 when it is missing or not a number.
        /// </summary>
        public int GetIntCellData(string key)
        {
            string value;
            int result;
            // For example, "12" gives 12, while "abc" or "1.5" gives 0.
            return TryGetDataCellStringValue(key, out value) && int.TryParse(value, out result) ? result : 0;
        }

        public int ProgressbarsCount
        {
            get { return _progressbars.Count; }
        }

        public int GetProgressbarValue(int index)
        {
            // index must be below ProgressbarsCount, and the same holds for the other bar getters.
            return _progressbars[index].Value;
        }

        public int GetProgressbarMaxValue(int index)
        {
            return _progressbars[index].MaxValue;
        }

        public EntityType GetProgressbarEntity(int index)
        {
            return _progressbars[index].Entity;
        }

        public string GetProgressbarTitle(int index)
        {
            // The stored title is a localization key. It is localized first, then the quest's
            // cells are inserted.
            return QuestView.InsertQuestCellsValues(this, AstroLordsLocalization.getValue(_progressbars[index].Title));
        }

        public bool HasFailingProgressbar
        {
            get { return _failingProgressbar != null; }
        }

        public int FailingProgressbarValue
        {
            // Only valid when HasFailingProgressbar is true.
            get { return _failingProgressbar.Value; }
        }

        public int FailingProgressbarMaxValue
        {
            get { return _failingProgressbar.MaxValue; }
        }

        public string FailingProgressbarTitle
        {
            get { return QuestView.InsertQuestCellsValues(this, AstroLordsLocalization.getValue(_failingProgressbar.Title)); }
        }
    }
}
