/*
 * Reads one entry of the event list from server data and supplies the texts that describe it. The
 * constructor fills the fields, taking the player type from "playerType" when the key is present
 * and otherwise deriving it from the user name through DiplomacyService. GetLocalizationInfo
 * builds a key from the event type and uses the quests config's view settings of that name when
 * they exist. When they do not, it builds a view config of its own, with title and description
 * keys made from the same name and an advisor picked by DefaultAdvisor.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Quests;
using AstroLords.Services;

namespace AstroLords.Domain.Events
{
    /// <summary>
    /// One entry of the player's event list, as the server sends it:
    /// {"id", "type" (EventsType), "username", "playerType", "time", "viewed"}.
    /// </summary>
    public class BaseEventInfo
    {
        public readonly string id;
        public EventsType type;
        public string username;
        public PlayerType playerType;
        public long time;
        /// <summary>
        /// Viewed comes from the server's "viewed" flag, while IsChecked is not read from the data
        /// and stays false until other code sets it.
        /// </summary>
        public bool Viewed;
        public bool IsChecked;

        public BaseEventInfo(CommandData data)
        {
            id = data.GetString("id", string.Empty);
            // A missing "type" becomes the EventsType with value 0.
            type = (EventsType)data.GetInt("type", 0);
            username = data.GetString("username", string.Empty);
            // Events without "playerType" still get a type, derived from the sender's name, so the
            // same name always maps to the same type.
            playerType = data.ContainsKey("playerType")
                ? (PlayerType)data.GetInt("playerType")
                : DiplomacyService.GetPlayerTypeFromName(username);
            time = data.GetLong("time", 0);
            Viewed = data.GetBool("viewed", false);
        }

        /// <summary>
        /// The advisor, title and description of this kind of event: the quests config's view
        /// settings named "EVENT_&lt;type&gt;", or else the keys "EVENT_&lt;type&gt;_TITLE" and
        /// "EVENT_&lt;type&gt;_DESCRIPTION" with the advisor that deals with that kind of event.
        /// </summary>
        public QuestViewConfig GetLocalizationInfo()
        {
            // The enum name is appended, so AUCTION_WIN gives "EVENT_AUCTION_WIN".
            string name = "EVENT_" + type;
            // When the quests config is not loaded yet, Instance is null and the method falls
            // through to the built fallback instead of failing.
            QuestViewConfig config = QuestsConfig.Instance != null ? QuestsConfig.Instance.GetViewConfig(name) : null;
            if (config != null)
            {
                return config;
            }
            // Fallback view data: for AUCTION_WIN the title key is "EVENT_AUCTION_WIN_TITLE", the
            // description key "EVENT_AUCTION_WIN_DESCRIPTION" and the advisor "PRODUCER".
            CommandData data = new CommandData();
            data.SetString("name", name);
            data.SetString("advisor", DefaultAdvisor(type).ToString());
            data.SetString("title", name + "_TITLE");
            data.SetString("description", name + "_DESCRIPTION");
            return new QuestViewConfig(data);
        }

        /// <summary>
        /// Groups event types by the advisor that presents them: science, trade, espionage,
        /// diplomacy and clans, combat and capture, and exploration.
        /// </summary>
        private static Advisors DefaultAdvisor(EventsType type)
        {
            switch (type)
            {
                case EventsType.SCIENCE_COMPLETED:
                    return Advisors.SCIENTIST;
                case EventsType.AUCTION_OUTBID:
                case EventsType.AUCTION_WIN:
                case EventsType.MARKET_SALE:
                case EventsType.MARKET_AUTO_PURCHASE:
                case EventsType.TRADE_STATION:
                    return Advisors.PRODUCER;
                case EventsType.START_SABOTAGE:
                case EventsType.INCOMING_ESPIONAGE:
                case EventsType.SPIES_EVACUATION:
                case EventsType.UNKNOWN_INCOMING_ESPIONAGE:
                case EventsType.COUNTER_ESPIONAGE:
                case EventsType.OUTCOMING_ESPIONAGE:
                case EventsType.CHANGE_SABOTAGE:
                    return Advisors.SPY;
                case EventsType.UNION_OFFER:
                case EventsType.UNION_BREAK:
                case EventsType.UNION_CANCEL_OFFER:
                case EventsType.USER_GIFT_EVENT:
                case EventsType.CLAN_INVITE_RECEIVED:
                case EventsType.CLAN_INVITE_REJECT:
                case EventsType.CLAN_INVITE_ACCEPT:
                case EventsType.CLAN_LEAVE:
                case EventsType.CLAN_MEMBER_EXPEL:
                    return Advisors.DIPLOMAT;
                case EventsType.INCOMING_ROBBERY_MISSION:
                case EventsType.INCOMING_CAPTURE_MISSION:
                case EventsType.BATTLE_QUEUED:
                case EventsType.YOUR_ASTEROID_CAPTURED:
                case EventsType.YOU_CAPTURED_ASTEROID:
                    return Advisors.MILITARIST;
                case EventsType.EXPLORATION_MISSION:
                    return Advisors.EXPLORER;
                // Any type not listed, including ones added to EventsType later, is shown by the
                // main advisor.
                default:
                    return Advisors.MAIN;
            }
        }
    }
}
