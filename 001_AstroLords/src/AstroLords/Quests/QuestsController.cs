/*
 * Sends the quest commands and applies their results to QuestsModel: accept (SetQuestState with
 * the new status), claim the reward, finish now for money, mark viewed (batched once a frame),
 * and the state pushes ({"quest": QuestModel}). It also keeps the values the game stores for
 * the quest system, sent with SetQuestState as {"clientData": {key: value}}.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using AstroLords.Player;

namespace AstroLords.Quests
{
    /// <summary>
    /// A lazily created singleton. The private constructor subscribes to quest state pushes, so
    /// pushes are handled only after something has read Instance.
    /// </summary>
    public class QuestsController : IQuestsSoundSource
    {
        private const string WikiClickedKey = "WIKI_CLICKED";

        private static QuestsController _instance;

        /// <summary>
        /// Ids waiting for Update to send them as one SetQuestViewed request.
        /// EnqueueQuestViewedRequest keeps duplicates out.
        /// </summary>
        private readonly List<long> _viewedQueue = new List<long>();

        /// <summary>
        /// Raised for a pushed quest whose id QuestsModel did not know before the push was applied.
        /// </summary>
        public event Action<long> OnNewQuestReceived;

        public static QuestsController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QuestsController();
                }
                return _instance;
            }
        }

        private QuestsController()
        {
            NetworkCommandsProcessor.Instance.OnQuestStateChanged += OnQuestStatePush;
        }

        /// <summary>
        /// Changes go through the controllable interface, while reads use QuestsModel.Instance
        /// directly.
        /// </summary>
        private static IQuestsModelControllable Model
        {
            get { return QuestsModel.Instance; }
        }

        /// <summary>
        /// Sends the quests marked viewed since the last frame in one request.
        /// </summary>
        public void Update()
        {
            if (_viewedQueue.Count == 0)
            {
                return;
            }
            // The queue is copied and then cleared, so ids queued while the request is in flight
            // start a new batch. Example: ids 5 and 7 are sent as [5, 7]; an id 9 queued
            // afterwards goes out with the next frame's request.
            List<long> ids = new List<long>(_viewedQueue);
            _viewedQueue.Clear();
            CommandData request = new CommandData(ServerCommand.SetQuestViewed);
            ArrayList idsData = new ArrayList();
            foreach (long id in ids)
            {
                idsData.Add(id);
            }
            request.SetArray("ids", idsData);
            NetworkCommandsProcessor.SendToServer(request, (responseData, requestData) =>
            {
                // On an error the sent ids are not queued again, so those quests stay unviewed
                // locally until someone enqueues them again.
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    foreach (long id in ids)
                    {
                        Model.SetQuestViewed(id);
                    }
                }
            });
        }

        public void EnqueueQuestViewedRequest(long questId)
        {
            QuestModel quest = QuestsModel.Instance.GetQuestById(questId);
            // Unknown quests, quests already viewed and ids already waiting are skipped.
            if (quest == null || quest.Viewed || _viewedQueue.Contains(questId))
            {
                return;
            }
            _viewedQueue.Add(questId);
        }

        public void AcceptQuest(long questId)
        {
            CommandData request = new CommandData(ServerCommand.SetQuestState);
            request.SetLong("id", questId);
            // The status is sent as the enum's number.
            request.SetInt("status", (int)QuestStatus.Started);
            SendQuestCommand(request, questId, () => Model.ChangeQuestState(questId, QuestStatus.Started));
        }

        /// <summary>
        /// Claims a completed quest's reward; the reward's goods go to the shown asteroid.
        /// </summary>
        public void SendClaimRewardRequest(long questId)
        {
            CommandData request = new CommandData(ServerCommand.ClaimCompletedQuestReward);
            request.SetLong("id", questId);
            SendQuestCommand(request, questId, () =>
            {
                // The reward is read before ChangeQuestState moves a claimed quest into the
                // archive.
                QuestModel quest = QuestsModel.Instance.GetQuestById(questId);
                QuestReward reward = quest != null ? quest.GetQuestRewards() : null;
                if (reward != null && reward.Entities != null)
                {
                    // The goods go to whichever asteroid is shown when the response arrives, not
                    // when the claim was sent.
                    reward.Entities.AddToPlayer(BaseView2.ShownBaseId, PlayerModel.CurrPlayer.Id);
                }
                Model.ChangeQuestState(questId, QuestStatus.Claimed);
            });
        }

        /// <summary>
        /// Finishes a started quest for its price, in deuterium when deuteriumNeeded.
        /// </summary>
        public void SendCompleteNow(long questId, bool deuteriumNeeded)
        {
            CommandData request = new CommandData(ServerCommand.CompleteQuestForMoney);
            request.SetLong("id", questId);
            request.SetBool("deuterium", deuteriumNeeded);
            SendQuestCommand(request, questId, () =>
            {
                QuestModel quest = QuestsModel.Instance.GetQuestById(questId);
                if (quest != null)
                {
                    // The price chosen matches the currency flag sent in the request. It is
                    // subtracted locally only after the server accepts the request.
                    EntityContainer price = deuteriumNeeded ? quest.Config.GetQuestFinishNowDeuteriumPrice() : quest.Config.GetQuestFinishOrFailNowPrice();
                    if (price != null)
                    {
                        price.SubtractFromPlayer(BaseView2.ShownBaseId, PlayerModel.CurrPlayer.Id);
                    }
                }
                Model.ChangeQuestState(questId, QuestStatus.Completed);
            });
        }

        public void SendDebugMakeCompleteRequest(long questId)
        {
            CommandData request = new CommandData(ServerCommand.DebugQuestAction);
            request.SetLong("id", questId);
            // The debug action is sent as the enum's name, for example "Completed", while
            // AcceptQuest sends the status as a number.
            request.SetString("action", QuestStatus.Completed.ToString());
            SendQuestCommand(request, questId, () => Model.ChangeQuestState(questId, QuestStatus.Completed));
        }

        /// <summary>
        /// Records for the quest system that the player opened the wiki.
        /// </summary>
        public void OnWikiClicked()
        {
            // The key is written only once. Later clicks find it in ClientData and send nothing.
            if (!ClientDataOnServerExists(WikiClickedKey))
            {
                SaveClientDataOnServer(WikiClickedKey, 1);
            }
        }

        public static bool ClientDataOnServerExists(string key)
        {
            return QuestsModel.Instance.ClientData.ContainsKey(key);
        }

        /// <summary>
        /// The stored number; 0 when there is none.
        /// </summary>
        public static int GetClientDataIntOnServer(string key)
        {
            object value;
            // A missing key, a null value and an array all give 0. Any other value goes through
            // Convert.ToInt32, so a stored long 3 or double 3.0 becomes 3, and a value Convert
            // cannot turn into an int throws.
            if (!QuestsModel.Instance.ClientData.TryGetValue(key, out value) || value == null || value is ArrayList)
            {
                return 0;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The stored array; null when there is none.
        /// </summary>
        public static ArrayList GetClientDataArrayOnServer(string key)
        {
            object value;
            // A missing key and a key that holds a number both give null.
            return QuestsModel.Instance.ClientData.TryGetValue(key, out value) ? value as ArrayList : null;
        }

        public static void SaveClientDataOnServer(string key, int value)
        {
            // The local copy is written before the request is sent, so reads see the value at
            // once. It stays even when the server reports an error.
            QuestsModel.Instance.ClientData[key] = value;
            CommandData request = new CommandData(ServerCommand.SetQuestState);
            CommandData clientData = new CommandData();
            clientData.SetInt(key, value);
            request.SetCommandData("clientData", clientData);
            NetworkCommandsProcessor.SendToServer(request, (responseData, requestData) =>
            {
                NetworkCommandsProcessor.ShowErrorIfExists(responseData);
            });
        }

        /// <summary>
        /// All quest commands share this path. On an error it shows the error and changes nothing
        /// locally. On success onSuccess runs first, and then any quest object found in the
        /// response is applied through UpdateQuest.
        /// </summary>
        private void SendQuestCommand(CommandData request, long questId, Action onSuccess)
        {
            NetworkCommandsProcessor.SendToServer(request, (responseData, requestData) =>
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    return;
                }
                onSuccess();
                CommandData questData = QuestData(responseData);
                if (questData != null)
                {
                    Model.UpdateQuest(questId, questData);
                }
            });
        }

        private void OnQuestStatePush(CommandData data)
        {
            CommandData questData = QuestData(data);
            if (questData == null || !questData.ContainsKey("id"))
            {
                return;
            }
            long questId = questData.GetLong("id");
            // The check runs before UpdateQuest, which would add the quest. GetQuestById also
            // searches the archive, so a push about an archived id is not counted as new.
            bool isNew = QuestsModel.Instance.GetQuestById(questId) == null;
            Model.UpdateQuest(questId, questData);
            if (isNew && OnNewQuestReceived != null)
            {
                OnNewQuestReceived(questId);
            }
        }

        /// <summary>
        /// Looks for the quest object in three places: "quest" at the top level, then "quest"
        /// inside "data", then "data" itself when it has an "id". Example: {"data": {"id": 4,
        /// "status": 2}} yields the inner object, and {"data": {}} yields null.
        /// </summary>
        private static CommandData QuestData(CommandData data)
        {
            CommandData questData = data.GetCommandDataOrNull("quest");
            if (questData == null)
            {
                CommandData inner = data.GetCommandDataOrNull("data");
                questData = inner != null ? inner.GetCommandDataOrNull("quest") ?? (inner.ContainsKey("id") ? inner : null) : null;
            }
            return questData;
        }
    }
}
