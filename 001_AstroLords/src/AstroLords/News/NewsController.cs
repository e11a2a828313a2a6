/*
 * Builds the news list on login from two sources: news letters in the server's internal mailbox,
 * and incoming robbery events already held by EventService. OnLogin creates NewsModel and requests
 * mail storage. The response handler clears the model, decodes each letter with the news theme
 * through ParseNewsTags and adds it; OnNewsReceivedFromMail then appends robbery events and opens
 * the news window if anything is unviewed. Letter text may be base64-encoded JSON with one section
 * per language, and its fields are mapped onto NewsItemModel. SetNewsItemViewed reports a viewed
 * item with a mail or an event command, depending on its source, and marks it viewed locally only
 * after a response without error.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using AstroLords.Domain.Events;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace AstroLords.News
{
    public class NewsController
    {
        /// <summary>
        /// Only mailbox letters with exactly this theme are treated as news; other letters in the
        /// same box are skipped.
        /// </summary>
        public const string NewsTheme = "News";
        public const MailBoxType NewsMailBox = MailBoxType.NEWS;

        /// <summary>
        /// Language section keys; they match the values ParseNewsTags can build from the client
        /// language plus a distribution suffix.
        /// </summary>
        public static string[] MailLocalizationsList = new string[] {"RU", "RU_GAMEXP", "RU_STEAM", "RU_PLAYVISION", "EN", "DE", "FR" };

        public static void OnLogin()
        {
            // The model must exist before the request goes out, because the response handler
            // writes into NewsModel.Instance.
            NewsModel.Create();

            SendInitNews();
        }

        public static void OnLogout()
        {
            NewsModel.Destroy();
        }

        private static void SendInitNews()
        {
            CommandData commandData = new CommandData(ServerCommand.InternalMailGetStorage);

            NetworkCommandsProcessor.SendToServer(
                commandData,
                (responseData, requestData) =>
                {
                    // Clearing first means a repeated storage response replaces earlier items
                    // instead of duplicating them. It runs before the error check, so a failed
                    // response leaves an empty model.
                    NewsModel.Instance.Clear();

                    if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(responseData)))
                    {
                        // On error nothing else runs: robbery events are not added and the news
                        // window is not opened.
                        return;
                    }

                    CommandData mailBoxes = responseData.GetCommandData("data").GetCommandData("mailBoxes");
                    // Mailbox keys are the numeric enum value written as a string. When there is
                    // no news mailbox, event-based news is still added.
                    if (!mailBoxes.ContainsKey(((int)NewsMailBox).ToString()))
                    {
                        OnNewsReceivedFromMail();
                        return;
                    }
                    ArrayList items = mailBoxes.GetCommandData(((int)NewsMailBox).ToString()).GetArray("items");

                    foreach (CommandData item in items)
                    {
                        string theme = item.GetString("theme");
                        if (theme != NewsTheme)
                        {
                            continue;
                        }
                        
                        string letterId = item.GetString("letterId");
                        bool isSelected = item.GetBool("checked");
                        long date = item.GetLong("date");

                        List<string> replayIds, replayNames, replayDecorations;
                        string text, title, profileUsername;
                        ConfigurableSprite icoInList, icoInText, icoBig;

                        // A letter whose text fails to parse is dropped without notice. A
                        // successful one gets the mailbox's letter id, checked flag and date.
                        bool success = ParseNewsTags(item.GetString("text"), out title, out text, out replayNames, out replayIds, out replayDecorations, out icoInList, out icoInText, out icoBig, out profileUsername);

                        if (success)
                        {
                            NewsItemModel newsModel = new NewsItemModel(
                                text,
                                title,
                                date,
                                isSelected,
                                letterId,
                                replayIds,
                                replayNames,
                                replayDecorations,
                                icoInList,
                                icoInText,
                                icoBig,
                                profileUsername);

                            // Passes true here, unlike the false used for event-derived items;
                            // SetNewsItemViewed later asks GetNews(id, true) to tell the two
                            // sources apart.
                            NewsModel.Instance.Add(newsModel, true);
                        }
                    }

                    OnNewsReceivedFromMail();
                });
        }

        /// <summary>
        /// Decodes one letter body into the NewsItemModel fields and returns false if the body
        /// cannot be used. The text is first tried as base64-encoded UTF-8; if that throws, the raw
        /// string is kept and parsed as JSON directly. A section for the client language is
        /// preferred; otherwise the top-level fields are read. Any exception while parsing sets
        /// every output to null and returns false.
        /// </summary>
        private static bool ParseNewsTags(string messageText, out string title, out string text, out List<string> replayNames, out List<string> replayIds, out List<string> replayDecorations, out ConfigurableSprite icoInList, out ConfigurableSprite icoInText, out ConfigurableSprite icoBig, out string profileUsername)
        {
            CommandData data = null;
            try
            {
                messageText = Encoding.UTF8.GetString(System.Convert.FromBase64String(messageText));
            }
            catch (Exception)
            {
            }
            try
            {
                data = CommandDataConverter.FromJsonStringToCommandData(messageText, "Error parsing news text");

                // Suffixes apply only to "RU". Once one is appended the value no longer equals
                // "RU", so at most one suffix is added, in the order of these checks. For example,
                // "EN" stays "EN" whatever flags are set.
                string language = AppGlobalVariables.ClientLanguage;
                if (language == "RU" && AppGlobalVariables.ForGameXP)
                {
                    language += "_GAMEXP";
                }

                if (language == "RU" && AppGlobalVariables.ForPlayVision)
                {
                    language += "_PLAYVISION";
                }

                if (language == "RU" && AppGlobalVariables.ForSteam)
                {
                    language += "_STEAM";
                }

                bool success = false;
                // Without a section for this language the top-level fields are used, so
                // single-language letters still parse.
                if (data.ContainsKey(language))
                {
                    success = ParseNewsTagsOneLocalization(data.GetCommandData(language), out title, out text, out replayNames, out replayIds, out replayDecorations, out icoInList, out icoInText, out icoBig, out profileUsername);
                }
                else
                {
                    success = ParseNewsTagsOneLocalization(data, out title, out text, out replayNames, out replayIds, out replayDecorations, out icoInList, out icoInText, out icoBig, out profileUsername);
                }
                if (!success)
                {
                    return false;
                }
            }
            catch
            {
                title = null;
                text = null;
                replayNames = null;
                replayIds = null;
                replayDecorations = null;
                icoInList = null;
                icoInText = null;
                profileUsername = null;
                icoBig = null;
                return false;
            }

            if (data == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads one language section. "text" is required, and without it every output is null and
        /// the method returns false. Replays default to empty lists, and icons and the profile name
        /// default to null.
        /// </summary>
        private static bool ParseNewsTagsOneLocalization(CommandData data, out string title, out string text, out List<string> replayNames, out List<string> replayIds, out List<string> replayDecorations, out ConfigurableSprite icoInList, out ConfigurableSprite icoInText, out ConfigurableSprite icoBig, out string profileUsername)
        {
            if (!data.ContainsKey("text"))
            {
                title = null;
                text = null;
                replayNames = null;
                replayIds = null;
                replayDecorations = null;
                icoInList = null;
                icoInText = null;
                profileUsername = null;
                icoBig = null;
                return false;
            }

            title = data.GetString("title");
            text = data.GetString("text");

            replayNames = new List<string>();
            replayIds = new List<string>();
            replayDecorations = new List<string>();
            // A lone "replayId" gets an empty name and an empty decoration so the three replay
            // lists stay index-aligned. For example, replayId plus two "replays" entries gives
            // three ids with names "", then the two entry names.
            if (data.ContainsKey("replayId"))
            {
                replayIds.Add(data.GetString("replayId"));
                replayNames.Add(string.Empty);
                replayDecorations.Add(string.Empty);
            }
            if (data.ContainsKey("replays"))
            {
                ArrayList replays = data.GetArray("replays");
                foreach (CommandData replay in replays)
                {
                    replayIds.Add(replay.GetString("id"));
                    replayNames.Add(replay.GetString("name"));
                    // A missing battleDecorations value becomes an empty string, which keeps the
                    // lists aligned with ids and names.
                    replayDecorations.Add(replay.GetString("battleDecorations", string.Empty));
                }
            }

            if (data.ContainsKey("icoInList"))
            {
                icoInList = DeserializeIcon(data.GetCommandData("icoInList"));
            }
            else
            {
                icoInList = null;
            }

            if (data.ContainsKey("icoInText"))
            {
                icoInText = DeserializeIcon(data.GetCommandData("icoInText"));
            }
            else
            {
                icoInText = null;
            }

            if (data.ContainsKey("icoBig"))
            {
                icoBig = DeserializeIcon(data.GetCommandData("icoBig"));
            }
            else
            {
                icoBig = null;
            }

            if (data.ContainsKey("profileUsername"))
            {
                profileUsername = data.GetString("profileUsername");
            }
            else
            {
                profileUsername = null;
            }

            return true;
        }

        /// <summary>
        /// Returns null when there is no sprite name; the atlas and URL are optional and stay null
        /// when absent.
        /// </summary>
        private static ConfigurableSprite DeserializeIcon(CommandData data)
        {
            if (!data.ContainsKey("spriteName"))
            {
                return null;
            }

            string spriteName = data.GetString("spriteName");
            string atlasName = data.ContainsKey("spriteAtlas") ? data.GetString("spriteAtlas") : null;
            string uri = data.ContainsKey("spriteURL") ? data.GetString("spriteURL") : null;
            return new ConfigurableSprite(spriteName, atlasName, uri);
        }

        /// <summary>
        /// Event-based items are appended after the mail items, and the unviewed check runs only
        /// afterwards, so items from both sources count.
        /// </summary>
        private static void OnNewsReceivedFromMail()
        {
            InitNewsFromEvents();
            OnNewsInited();
        }

        private static void InitNewsFromEvents()
        {
            // Walks the events from the last index to the first, so items are added in the reverse
            // of EventService order. Only incoming robberies become news.
            for (int i = EventService.instance.Events.Count - 1; i >= 0; i--)
            {
                IncomingRobberyEventInfo robbery = EventService.instance.Events[i] as IncomingRobberyEventInfo;
                if (robbery == null)
                {
                    continue;
                }

                // Title, description and viewed state come from the events UI data, so news and
                // events share localization and viewed status.
                AstroLords.UI.Events.BaseEventItemData localizationInfo = AstroLords.UI.Events.EventsController.getEventItemDataByItem(robbery);

                string text = localizationInfo.localizationInfo.Description;
                string title = localizationInfo.localizationInfo.Title;
                bool isSelected = localizationInfo.eventInfo.Viewed;
                long date = robbery.time; 
                string letterId = robbery.id;

                string attackBattleId = robbery.battleId;
                List<string> replayNames = new List<string>();
                // The single replay id is the robbery's battle id; the name and decoration lists
                // stay empty.
                List<string> replayIds = new List<string>(){ attackBattleId };
                List<string> replayDecorations = new List<string>();
                // Robbery news uses fixed sprites from built-in atlases with an empty URL, and has
                // no in-text icon.
                ConfigurableSprite icoInList = new ConfigurableSprite("military", "MainGUIAtlas", string.Empty);
                ConfigurableSprite icoInText = null;
                ConfigurableSprite icoBig = new ConfigurableSprite("news_events", "MissionsAtlas", string.Empty);
                string profileUsername = robbery.username;

                NewsItemModel newsModel = new NewsItemModel(
                    text,
                    title,
                    date,
                    isSelected,
                    letterId,
                    replayIds,
                    replayNames,
                    replayDecorations,
                    icoInList,
                    icoInText,
                    icoBig,
                    profileUsername);

                // false marks the item as event-derived; see SetNewsItemViewed.
                NewsModel.Instance.Add(newsModel, false);
            }
        }

        private static void OnNewsInited()
        {
            // The window opens automatically only when some item is unviewed, and the call is
            // deferred through WaitForPopupsInitedAndCall until popups are initialised.
            if (NewsModel.Instance.UnviewedExist)
            {
                GameController.Instance.WaitForPopupsInitedAndCall(() =>
                    {
                        NewsView.Show();
                    });
            }
        }

        /// <summary>
        /// Reports one news item as viewed. An unknown id or an item already viewed returns at once
        /// without calling OnComplete. Mail letters use InternalMailSetChecked with the letter id
        /// and the news mailbox id; event items use SetEventViewed with a one-element events array.
        /// </summary>
        public static void SetNewsItemViewed(string id, Action OnComplete)
        {
            NewsItemModel newsNotViewed = NewsModel.Instance.GetNews(id);
            if (newsNotViewed == null || newsNotViewed.Viewed)
            {
                return;
            }
            // A non-null GetNews(id, true) result is taken to mean the item was added as a mail
            // letter.
            bool newsFromMail = NewsModel.Instance.GetNews(id, true) != null;

            CommandData commandData;
            if (newsFromMail)
            {
                commandData = new CommandData(ServerCommand.InternalMailSetChecked);
                commandData.SetString("letterId", id);
                commandData.SetInt("mailBoxTypeId", (int)MailBoxType.NEWS);
            }
            else
            {
                commandData = new CommandData(ServerCommand.SetEventViewed);
                ArrayList eventIds = new ArrayList();
                eventIds.Add(id);
                commandData.SetArray("events", eventIds);
            }

            // The first callback handles the response and the second runs OnComplete. The local
            // viewed flag is not touched before the server answers.
            NetworkCommandsProcessor.SendToServer(
                commandData,
                (responseData, requestData) =>
                {
                    OnSetViewedResponse(responseData, requestData, id);
                },
                (responseData, requestData) =>
                {
                    if (OnComplete != null)
                    {
                        OnComplete();
                    }
                });
        }

        private static void OnSetViewedResponse(CommandData responseData, CommandData requestData, string id)
        {
            // On a server error the error is shown and the item stays unviewed locally.
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }

            NewsModel.Instance.SetNewsViewed(id);
        }
    }
}
