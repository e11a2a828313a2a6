/*
 * Holds the client-side chat state: channels, messages and users, all registered in static lists
 * on ChatModel. A ChatMessage built from server CommandData finds or creates its author and its
 * target channel, then adds itself to that channel, and the channel counts it as unread and
 * notifies observers. Channels and users add themselves to ChatModel's global lists from their own
 * constructors, so creating one is enough to register it. ChatModel.Init must run before any
 * message is parsed, because channel lookups in ChatMessage iterate AllChanelList, which Init
 * creates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Arena;
using Astrolords.Datatypes;
using System;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.InternalMail;

/// <summary>
/// One chat conversation: its messages, its member users and an unread counter that observers watch
/// through NotifyObservers.
/// </summary>
public class ChatChanel : Observable {

    public string ChatId;
    public string ChatNameInUI;
    public List<ChatUser> ChanelUsersList = new List<ChatUser>();
    public int NumUnreadMessage { get; private set; }
    /// <summary>
    /// Backing list for MessagesList; AddMessage keeps it free of duplicates.
    /// </summary>
    public List<ChatMessage> _messages;
    public ReadonlyList<ChatMessage> MessagesList;

    public ChatController.ChatType TypeChat;

    public ChanelType TypeChanel;

	/// <summary>
	/// Channels are only built through the static factories. The constructor adds the first message
	/// before registering with ChatModel, and a new channel is never the selected one, so a channel
	/// created with a message starts with NumUnreadMessage at 1.
	/// </summary>
	private ChatChanel(string id, string chatName, ChatController.ChatType type, ChatMessage message, ChanelType typeChanel)
    {
		ChatId = id;
		ChatNameInUI = id;
        TypeChat = type;
        ChatNameInUI = chatName;
        _messages = new List<ChatMessage>();
        MessagesList = new ReadonlyList<ChatMessage>(_messages);
        NumUnreadMessage = 0;
        TypeChanel = typeChanel;

        AddMessage(message);

        ChatModel.AddToAllChanelList(this);
	}

	public static ChatChanel CreateBroadcastChanel(ChatMessage message = null)
    {
        // The localized broadcast name is both id and UI name, so lookups elsewhere must use the
        // same localized value.
        string id = AstroLordsLocalization.getValue("ARENA_BROADCAST_CHAT");
        return new ChatChanel(id, id, ChatController.ChatType.Broadcast, message, ChanelType.None);
    }

    public static ChatChanel CreateBattleGroupChanel(string id, ChatMessage message = null)
    {
        ChanelType type = ChanelType.None;
        // The WAITING test must come first, because any id containing "ARENA_CHAT_COMMAND_WAITING"
        // also contains "ARENA_CHAT_COMMAND" and would otherwise be typed BattleTeam.
        if (id.Contains("ARENA_CHAT_COMMAND_WAITING"))
        {
            type = ChanelType.None;
        }
        else if (id.Contains("ARENA_CHAT_COMMAND"))
        {
            type = ChanelType.BattleTeam;
        }
        else if (id.Contains("ARENA_CHAT_ALL_USERS"))
        {
            type = ChanelType.AllUsersInBattle;
        }

        string name;
        // Only the part before the first dot is localized, e.g. "ARENA_CHAT_COMMAND.42" gives the
        // localized "ARENA_CHAT_BATTLE", a space, then the localized "ARENA_CHAT_COMMAND"; ids
        // without a dot are localized whole.
        if (id.Contains("."))
        {
            string newId = id.Remove(id.IndexOf("."));
            name = AstroLordsLocalization.getValue("ARENA_CHAT_BATTLE") + " " + AstroLordsLocalization.getValue(newId);
        }
        else
        {
            name = AstroLordsLocalization.getValue(id);
        }
        return new ChatChanel(id, name, ChatController.ChatType.SmartGroup, message, type);
    }

    public static ChatChanel CreatePrivateChat(string playerName, ChatMessage message = null)
    {
        // Private channels are keyed by the upper-cased player name, matching the upper-cased
        // sender and recipient names ChatMessage looks up.
        return new ChatChanel(playerName.ToUpper(), playerName.ToUpper(), ChatController.ChatType.Personal, message, ChanelType.None);
    }

    /// <summary>
    /// Clears the unread count when the channel is opened; observers are notified only if the count
    /// actually changed.
    /// </summary>
    public void OnActivated()
    {
        if (NumUnreadMessage == 0)
            return;

        NumUnreadMessage = 0;
        NotifyObservers();
    }
    public void AddMessage(ChatMessage message)
    {
        // Null and already-held messages are ignored, so a message may call this more than once
        // without being duplicated.
        if (message == null || _messages.Contains(message))
            return;

        _messages.Add(message);
        // The unread count grows for every stored message, even ones that are hidden, but
        // observers are notified only for messages ChatController says should be shown.
        if (ChatModel.SelectedChatChanel != this)
            ++NumUnreadMessage;
        
        if (ChatController.MessageShouldBeShown(message))
            NotifyObservers();
    }
    /// <summary>
    /// Links both ways: the user also records this channel in its own ChanelsList.
    /// </summary>
    public void AddUserToThisChat(ChatUser user)
    {
        if (!ChanelUsersList.Contains(user))
        {
            ChanelUsersList.Add(user);
            Debug.Log(user.Name);
            user.ChanelsList.Add(this);
        }
    }

    /// <summary>
    /// Rebuilds the member list from a lobby roster, leaving out the current player and reusing
    /// existing ChatUser objects where ChatController has them.
    /// </summary>
    public void UpdateUsersOnThisChat(IEnumerable<BattleLobbyPlayerModel> list)
    {
        ChanelUsersList.Clear();
        foreach (BattleLobbyPlayerModel mod in list)
        {
            if (mod.UserName != PlayerModel.CurrPlayer.Name)
            {
                ChatUser user = ChatController.GetUserOrCreate(mod.UserName);
                ChanelUsersList.Add(user);
            }
        }
    }

    public void UpdateUsersOnThisChat(List<string> list)
    {
        ChanelUsersList.Clear();
        foreach (string name in list)
        {
            if (name != PlayerModel.CurrPlayer.Name)
            {
                ChatUser user = ChatController.GetUserOrCreate(name);
                ChanelUsersList.Add(user);
            }
        }
    }

    public ArrayList ConvertChanelUserListToNameArrayList()
    {
        ArrayList nameList = new ArrayList();
        foreach (ChatUser user in ChanelUsersList)
        {
            nameList.Add(user.Name);
        }
        return nameList;
    }

    /// <summary>
    /// Server time of the newest message, or 0 for an empty channel; relies on messages being
    /// appended in arrival order.
    /// </summary>
    public long LastMessageTime
    {
        get
        {
            if (_messages.Count == 0)
            {
                return 0;
            }

            return _messages[_messages.Count - 1].InTime;
        }
    }

    public enum ChanelType {
        None,
        BattleTeam,
        AllUsersInBattle
    }
}
/// <summary>
/// A single chat line, either parsed from a server command or created locally as a system line;
/// every constructor attaches the message to its channel.
/// </summary>
public class ChatMessage
{
    /// <summary>
    /// Marks a language prefix in a message body, as in "en%$hello".
    /// </summary>
    public const string LangSeparator = "%$";

    public ChatUser Autor;
    public readonly string TextMessage;
    public readonly string Localization;
    public readonly ChatChanel SubscriberToMessage;
    public ChatController.ChatType TypeChat;
    public long InTime;
    public bool IsNotification;

    public Color SpecialColor = Color.white;

	public bool SpecialNotificationsFromAdministrator;

    public ChatMessage (CommandData data) {
        InTime = data.GetLong("servt");
		SpecialNotificationsFromAdministrator = false;

		TextMessage = data.GetString("body");
        int langSeparatorIndex = TextMessage.IndexOf(LangSeparator);
        // The join message, a body without the separator, or a disabled language filter all keep
        // the whole body and take the client language as the message language.
        if (TextMessage == ChatController.JoinMessage || langSeparatorIndex == -1 || !ConfigGeneralVisualization.Instance.ChatLangFilterEnabled) {
            if (TextMessage == ChatController.JoinMessage)
                TextMessage = AstroLordsLocalization.getValue(ChatController.JoinMessage);

            Localization = AppGlobalVariables.ClientLanguage;
        }
        else {
            // For "en%$hello" the separator is at index 2, so Localization becomes "en" and the
            // text drops 2 + 2 = 4 characters, leaving "hello".
            Localization = TextMessage.Remove(langSeparatorIndex);
            TextMessage = TextMessage.Remove(0, langSeparatorIndex + LangSeparator.Length);
        }
        // Names are upper-cased before lookup so they match the keys of private channels; a newly
        // created ChatUser registers itself in AllChatUsersList.
        string from = data.GetString("from").ToUpper();
        if (CheckUserIfContains(from))
        {
            Autor = ChatModel.AllChatUsersList.Find(p => p.Name == from);
        }
        else {
            Autor = new ChatUser(from, (ClientRoleType)data.GetInt("role"));
        }

        // A blacklisted author stops parsing here, so the message gets no type and no channel and
        // is never added anywhere.
        if (Autor.UserInBlackList) {
            return;
        }

        TypeChat = (ChatController.ChatType) data.GetInt("type");

        if (TypeChat == ChatController.ChatType.Personal) {
            // Messages the current player sent go into the channel named after the recipient;
            // received ones go into the channel named after the sender.
            if (from == PlayerModel.CurrPlayer.Name)
            {
                // When a channel is created here this message is passed in and stored by the
                // channel constructor, which is why the check further down skips adding it a
                // second time.
                if (CheckChanelIfContains(data.GetString("to").ToUpper())) SubscriberToMessage = ChatModel.GetChannel(data.GetString("to").ToUpper());
                else SubscriberToMessage = ChatChanel.CreatePrivateChat(data.GetString("to"), this);
            }
			else {
                if (CheckChanelIfContains(from)) SubscriberToMessage = ChatModel.GetChannel(from);
                else SubscriberToMessage = ChatChanel.CreatePrivateChat(from, this);
            }
        }
        else if (TypeChat == ChatController.ChatType.SmartGroup)
        {
            // Group messages without a "to" key get no channel and are not stored.
            if (data.ContainsKey("to"))
            {
                if (CheckChanelIfContains(data.GetString("to")))
                {
                    SubscriberToMessage = ChatModel.GetChannel(data.GetString("to"));
                }
                else
                {
                    SubscriberToMessage = ChatChanel.CreateBattleGroupChanel(data.GetString("to"), this);
                }
            }
        }
        else if(TypeChat == ChatController.ChatType.Broadcast)
        {
            if (!CheckChanelIfContains(AstroLordsLocalization.getValue("ARENA_BROADCAST_CHAT")))
            {
                SubscriberToMessage = ChatChanel.CreateBroadcastChanel(this);
            }
            else
            {
                SubscriberToMessage = ChatModel.GetChannel(AstroLordsLocalization.getValue("ARENA_BROADCAST_CHAT"));
            }

        }

        if (SubscriberToMessage != null && !SubscriberToMessage.MessagesList.Contains(this)) {
            SubscriberToMessage.AddMessage(this);
        }

		// Broadcast text from a role allowed to send inform messages and wrapped in '#' on both
		// ends, e.g. "#Restart#", is flagged as an administrator notice and unwrapped to
		// "Restart"; the length check stops a lone "#" from matching.
		if (ConfigGeneralVisualization.Instance.SpecialMessage != null && TypeChat == ChatController.ChatType.Broadcast
			&& ConfigGeneralVisualization.Instance.SpecialMessage.CheckSpecMessageRoleForType(Autor.AutorsRole, ConfigGeneralVisualization.SpecMessagesType.InformMessages)
			&& TextMessage.Length > 1 && TextMessage.IndexOf("#") == 0 && TextMessage.LastIndexOf("#") == TextMessage.Length - 1) {

			string txt = TextMessage;
			txt = txt.Remove (0, 1);
			txt = txt.Remove (txt.Length - 1);

			SpecialNotificationsFromAdministrator = true;
			TextMessage = txt;
		}
    }
    /// <summary>
    /// Builds a local system line in an existing channel; the author is the shared "system" user,
    /// created on first use.
    /// </summary>
    public ChatMessage(ChatChanel chanel, string text, bool isNotification = false) {
        IsNotification = isNotification;

        TextMessage = text;

        SubscriberToMessage = chanel;
        TypeChat = ChatController.ChatType.SmartGroup;
        if (CheckUserIfContains("system"))
        {
            Autor = ChatModel.AllChatUsersList.Find(p => p.Name == "system");
        }
        else
        {
            Autor = new ChatUser("system", ClientRoleType.GAMER);
        }

        SubscriberToMessage.AddMessage(this);
        InTime = AppGlobalVariables.ServerTick;
    }
    /// <summary>
    /// Same as the other local constructor, but sets a display color after the message has been
    /// added.
    /// </summary>
    public ChatMessage(ChatChanel chanel, string text , Color specColor, bool isNotification = false)
    {
        IsNotification = isNotification;

        TextMessage = text;

        SubscriberToMessage = chanel;
        TypeChat = ChatController.ChatType.SmartGroup;
        if (CheckUserIfContains("system"))
        {
            Autor = ChatModel.AllChatUsersList.Find(p => p.Name == "system");
        }
        else
        {
            Autor = new ChatUser("system", ClientRoleType.GAMER);
        }

        SubscriberToMessage.AddMessage(this);
        InTime = AppGlobalVariables.ServerTick;
        SpecialColor = specColor;
    }

    /// <summary>
    /// Linear search of registered channels by exact id; callers upper-case the id only for private
    /// chats.
    /// </summary>
    private bool CheckChanelIfContains(string id)
    {
        foreach(ChatChanel chanel in ChatModel.AllChanelList)
        {
            if (chanel.ChatId == id)
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckUserIfContains(string id)
    {
        foreach (ChatUser user in ChatModel.AllChatUsersList)
        {
            if (user.Name == id)
            {
                return true;
            }
        }
        return false;
    }
}
/// <summary>
/// Static registry of all channels and users, plus the chat mute settings and the observables the
/// UI listens to.
/// </summary>
public class ChatModel {

    /// <summary>
    /// Invoked on every assignment of SelectedChatChanel, even when the same channel is assigned
    /// again.
    /// </summary>
    public static Action<ChatChanel> OnChatChanelSelected;

    public static event Action<ChatChanel> OnNewChanelCreated;
    public static event Action<ChatChanel> OnChanelRemoved;

    public static readonly List<ChatUser> AllChatUsersList = new List<ChatUser>();
    private static readonly List<ChatChanel> _allChanelList = new List<ChatChanel>();

    /// <summary>
    /// Null until Init runs, since Init wraps _allChanelList.
    /// </summary>
    public static ReadonlyList<ChatChanel> AllChanelList { get; private set; }

    private static ChatChanel _selectedChatChanel;

    /// <summary>
    /// The last broadcast channel registered through AddToAllChanelList.
    /// </summary>
    public static ChatChanel BroadcastChannel { get; private set; }

    public static Observable _channelObservable = new Observable();
    public static IObservable ChannelObservable {
        get { return _channelObservable; }
    }

    public static int ChannelsCount {
        get { return _allChanelList.Count; }
    }

    public static ChatChanel GetChannel(string id) {
        foreach(ChatChanel chanel in _allChanelList) {
            if (chanel.ChatId == id)
                return chanel;
        }
        return null;
    }

    public static bool ChannelExists(string id) {
        return GetChannel(id) != null;
    }

    /// <summary>
    /// Returns the first registered channel of the given type, or null.
    /// </summary>
    public static ChatChanel GetChannel(ChatController.ChatType type)
    {
        foreach (ChatChanel chanel in _allChanelList)
        {
            if (chanel.TypeChat == type)
                return chanel;
        }
        return null;
    }

    public static ChatChanel SelectedChatChanel {
        get { return _selectedChatChanel; }
        set { 
            _selectedChatChanel = value;
            if (OnChatChanelSelected != null)
                OnChatChanelSelected(value);
        }
    }

    /// <summary>
    /// Called from the ChatChanel constructor; it fires OnNewChanelCreated first and then notifies
    /// channel observers.
    /// </summary>
    public static void AddToAllChanelList(ChatChanel channel)
    {
        _allChanelList.Add(channel);
        if (channel.TypeChat == ChatController.ChatType.Broadcast)
            BroadcastChannel = channel;
        if (OnNewChanelCreated != null)
            OnNewChanelCreated(channel);
        _channelObservable.NotifyObservers();
    }

    /// <summary>
    /// Detaches the channel from its members' lists and fires OnChanelRemoved while the channel is
    /// still in the list, then removes it and notifies channel observers.
    /// </summary>
    public static void RemoveFromAllChanelList(ChatChanel chanel)
    {
        if (chanel == null)
            return;

        foreach (ChatUser user in chanel.ChanelUsersList)
        {
            if (user.ChanelsList.Contains(chanel))
            {
                user.ChanelsList.Remove(chanel);
            }
        }

        if(OnChanelRemoved != null)
            OnChanelRemoved(chanel);
        _allChanelList.Remove(chanel);
        chanel = null;
        _channelObservable.NotifyObservers();
    }

    public static void AddToAllChatUsersList(ChatUser user)
    {
        AllChatUsersList.Add(user);
    }

    public static bool _isChatMuted;
    /// <summary>
    /// Each mute setter notifies settings observers only when the value really changes.
    /// </summary>
    public static bool IsChatMuted {
        get { return _isChatMuted; }
        set {
            if (_isChatMuted == value)
                return;
            _isChatMuted = value;
            _settingsObservable.NotifyObservers();
        }
    }

    public static bool _isJoinMessagesMuted;
    public static bool IsJoinMessagesMuted {
        get { return _isJoinMessagesMuted; }
        set {
            if (_isJoinMessagesMuted == value)
                return;
            _isJoinMessagesMuted = value;
            _settingsObservable.NotifyObservers();
        }
    }

    public static bool _isSystemMessagesMuted;
    public static bool IsSystemMessagesMuted {
        get {
            return _isSystemMessagesMuted;
        }
        set {
            if (_isSystemMessagesMuted == value)
                return;
            _isSystemMessagesMuted = value;
            _settingsObservable.NotifyObservers();
        }
    }

    public static bool _isOtherLangsMessagesMuted;
    public static bool IsOtherLangsMessagesMuted {
        get {
            return _isOtherLangsMessagesMuted;
        }
        set {
            if (_isOtherLangsMessagesMuted == value)
                return;
            _isOtherLangsMessagesMuted = value;
            _settingsObservable.NotifyObservers();
        }
    }

    public static Observable _settingsObservable = new Observable();
    public static IObservable SettingsObservable {
        get { return _settingsObservable; }
    }

    /// <summary>
    /// Loads the persisted mute flags straight into the fields, so no observers are notified; chat
    /// muting itself always starts off.
    /// </summary>
    public static void Init () {
        _isChatMuted = false;
        _isJoinMessagesMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatJoinMessagesMuted);
        _isSystemMessagesMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatSystemMessagesMuted);
        _isOtherLangsMessagesMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted);
        AllChanelList = new ReadonlyList<ChatChanel>(_allChanelList);
	}

	/// <summary>
	/// Clears only the channel observers; settings observers and the static lists stay as they are.
	/// </summary>
	public static void OnLogout () {
		_channelObservable.ClearObservers();
	}
}

/// <summary>
/// A chat participant; it registers itself in ChatModel.AllChatUsersList when constructed and
/// checks the mail ignore list once at that time.
/// </summary>
public class ChatUser
{
    public List<ChatChanel> ChanelsList = new List<ChatChanel>();
    public ClientRoleType AutorsRole;

    public string Name { get { return _name; } }
    private readonly string _name;

    /// <summary>
    /// Once set it stays true; ChatMessage stops parsing messages from such users.
    /// </summary>
    public bool UserInBlackList =false;

    public ChatUser(string name, ClientRoleType type)
    {
        _name = name;
        AutorsRole = type;

        ChatModel.AddToAllChatUsersList(this);
        CheckForMailBlackList();
    }

    private void CheckForMailBlackList() {
        if (MailModel.Instance.IgnoreList != null && MailModel.Instance.IgnoreList.Contains(_name)) {
            SetUserInBlackList();
        }
    }

    public void SetUserInBlackList() {
        UserInBlackList = true;
    }
}
