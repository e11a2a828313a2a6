/*
 * Static hub for chat traffic. OnLogin creates the broadcast channel, subscribes to it and
 * attaches OnMessageReceived to server pushes. Incoming, emulated and client-made system messages
 * all leave through the OnNewMessage event, which BattleMessages consumes. Outgoing text goes
 * through SendMessage, which picks recipients by the selected channel's type and applies a
 * per-channel rate limit. Battle channels are created or refreshed from ship and lobby lists, and
 * SmartGroup channels are cleared when leaving battles. MessageShouldBeShown decides visibility
 * from the mute settings.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Arena;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Domain;
using Assets.Scripts.Base.Logic;
using AstroLords.Premium;

public static class ChatController
{
	public enum ChatType
	{
		Broadcast,
		Personal,
		Group,
		SmartGroup,
	}
	/// <summary>
	/// The lobby channel id is used as is; the other two get a dot plus the battle id appended.
	/// </summary>
	public const string BattleLobbyChannelName = "ARENA_CHAT_COMMAND_WAITING";
	public const string BattleCommandChannelName = "ARENA_CHAT_COMMAND";
	public const string BattleAllUsersChannelName = "ARENA_CHAT_ALL_USERS";
	
	/// <summary>
	/// Counts battles joined. OnBattleLobbyUsersListChanged raises it when the joined battle id
	/// changes, and DeleteOldChanels lowers it, never below zero.
	/// </summary>
	public static int BattleCount;
	private static string PrevBattleId;
	
	/// <summary>
	/// Raised right after a send request goes out, without waiting for the server reply.
	/// </summary>
	public static event Action OnMessageSent;
	public static event Action<ChatMessage> OnNewMessage;

	/// <summary>
	/// Sent as text when subscribing to broadcast. MessageShouldBeShown compares message text with
	/// its localized value to apply the join mute.
	/// </summary>
	public static string JoinMessage = "ARENA_IS_ONLINE";
	
	public static void Update()
	{
		if (ChatView.Instance == null)
			return;

		// Releasing Return is routed to the chat dragging behaviour, but only while a chat view
		// exists.
		if (AstroInput.GetKeyUp (KeyCode.Return)) {
			if (ChatDraggingBehaviour.Instance != null) {
				ChatDraggingBehaviour.Instance.OnEnterPressed ();
			}
		}
	}
	/// <summary>
	/// Подписывается на броадкастный чат.
	/// </summary>
	public static void OnLogin()
	{
		// The broadcast channel is created locally before the subscribe request, and the push
		// handler is attached afterwards. UnSubscribeFromActions detaches it; attaching twice
		// without detaching would deliver each push twice.
		ChatChanel.CreateBroadcastChanel();
		SubscribeForChanel(true);
		ChatModel.SelectedChatChanel = ChatModel.BroadcastChannel;
		NetworkCommandsProcessor.Instance.OnPushChatResponce += OnMessageReceived;
		ChatModel.Init();
	}
	
	private static void SubscribeForChanel(bool sendJoinMessage, ChatType type, string subscriberName = null)
	{
		// The reply content is ignored; any response triggers the follow-up.
		NetworkCommandsProcessor.Instance.SendSubscribeForChat (type, subscriberName, delegate (CommandData responseData, CommandData requestData) {
			ResponceSubscribeForChanel (sendJoinMessage);
		});
	}
	
	public static void SubscribeForChanel(bool sendJoinMessage)
	{
		SubscribeForChanel (sendJoinMessage, ChatType.Broadcast);
	}
	
	private static void ResponceSubscribeForChanel(bool shouldSendJoinMessage)
	{
		// Recreates the broadcast channel if it has gone missing, looking it up by its localized
		// title.
		if (!ChatModel.ChannelExists(AstroLordsLocalization.getValue("ARENA_BROADCAST_CHAT")))
		{
			ChatChanel.CreateBroadcastChanel();
		}
		if (shouldSendJoinMessage)
		{
			NetworkCommandsProcessor.Instance.SendMessageOnChat(ChatType.Broadcast, null, JoinMessage, null, ResponceSendMessageOnChat);
		}
	}

	private static void UnSubscribeFromChanel(ChatType type, string subscriberName = null)
	{
		NetworkCommandsProcessor.Instance.SendUnSubscribeForChat (type, subscriberName, ResponceUnSubscribeFromChanel);
	}
	
	private static void ResponceUnSubscribeFromChanel(CommandData responseData, CommandData requestData)
	{
	}

	public static void SendMessage(string bodyText)
	{
		// Broadcast sends with no recipient and Personal sends to the channel's ChatId. Group and
		// SmartGroup also pass the member name list.
		switch (ChatModel.SelectedChatChanel.TypeChat) 
		{
		case ChatType.Broadcast:
			SendMessage (ChatModel.SelectedChatChanel, bodyText, null);
			break;
		case ChatType.Personal:
			SendMessage (ChatModel.SelectedChatChanel, bodyText, ChatModel.SelectedChatChanel.ChatId);
			break;
		case ChatType.Group:
			SendMessage (ChatModel.SelectedChatChanel, bodyText, ChatModel.SelectedChatChanel.ChatId,ChatModel.SelectedChatChanel.ConvertChanelUserListToNameArrayList());
			break;
		case ChatType.SmartGroup:
			SendMessage (ChatModel.SelectedChatChanel, bodyText, ChatModel.SelectedChatChanel.ChatId,ChatModel.SelectedChatChanel.ConvertChanelUserListToNameArrayList());
			break;
		}
	}
	
	private static void SendMessage(ChatChanel chatModel, string bodyText, string To, ArrayList subscriberName = null)
	{

		// Over the rate limit, the message goes out only if the unlimited-chat premium service is
		// active. Otherwise the purchase offer appears and nothing is sent.
		if(!VerificationTimeLimit(chatModel)){
			if(!BaseModel.PremiumServices.IsActive("UNLIMITED_CHAT_MODE")){
				PremiumServicesView.ShowBuyServiceProposition ("","UNLIMITED_CHAT_MODE",ResponcePremium);
				return;
			}
		}

		if (ConfigGeneralVisualization.Instance.ChatLangFilterEnabled) {
			// With the language filter on, the text carries the client language and a %$ separator
			// in front, before it is sent.
			bodyText = AppGlobalVariables.ClientLanguage + "%$" + bodyText;
		}
		
		NetworkCommandsProcessor.Instance.SendMessageOnChat(chatModel.TypeChat, subscriberName, bodyText, To, ResponceSendMessageOnChat);

		if(OnMessageSent != null){
			OnMessageSent();
		}
	}

	static void ResponcePremium (bool isActive)
	{
	}

	private static void ResponceSendMessageOnChat(CommandData responseData, CommandData requestData)
	{
		// An error reply is shown as a block notice, built from blockedUntilDate and the localized
		// description key.
		if(responseData.ContainsKey("error"))
		{
			long blockedUntilDate = responseData.GetLong ("blockedUntilDate");
			var message = AstroLordsLocalization.getValue ("USER_IS_BLOCKED_UNTIL") + "\n" +
			          DateUtils.getDateWithTime (blockedUntilDate) + "\n" +
			          AstroLordsLocalization.getValue ("BLOCK_CAUSE") + "\n" +
			          AstroLordsLocalization.getValue (responseData.GetString ("description"));

			PopUpController.Instance.showMessage (message);
		}
	}
	
	private static void OnMessageReceived(CommandData data)
	{
		ChatMessage message = new ChatMessage (data);
		// Administrator notices are checked first, so they reach every channel even from
		// blacklisted authors. Other blacklisted authors are dropped.
		if (message.SpecialNotificationsFromAdministrator) {
			AddMessageToAllChannels (message);
		} else if (message.Autor.UserInBlackList) {
			return;
		} else if (OnNewMessage != null) {
			OnNewMessage (message);
		}
	}

	public static void EmulateChatMessageFromSystemNotifications(string text)
	{
		// Emulated notices go to the broadcast channel as system messages, through the same event
		// as server pushes.
		ChatChanel broadcastChannel = ChatModel.GetChannel(ChatType.Broadcast);
		ChatMessage message = new ChatMessage(broadcastChannel, text, true);
		if (OnNewMessage != null)
		{
			OnNewMessage(message);
		}
	}
	
	public static void CreateBattleChanelWithAllUsers(IEnumerable<ShipBase> shipsDictionary, string battleId)
	{
		// For battle id 42 the id is ARENA_CHAT_ALL_USERS.42. A new channel gets its members and a
		// one-time title message. A known channel only refreshes its members, so repeated calls do
		// not repeat the title.
		string id = BattleAllUsersChannelName + "." + battleId;
		string title = AstroLordsLocalization.getValue("ARENA_CHAT_BATTLE_ALL") + "(#" + battleId + ")";
		List<string> shipsList = GetRealUsersFromList(shipsDictionary);
		if (ChatModel.GetChannel(id) == null)
		{
			ChatChanel currChatChanel = ChatChanel.CreateBattleGroupChanel(id);
			currChatChanel.UpdateUsersOnThisChat(shipsList);
			PushMessageOnChatFromClientSystem(currChatChanel, title);
		}
		else
		{
			ChatModel.GetChannel(id).UpdateUsersOnThisChat(shipsList);
		}
	}

	public static void CreateBattleChanelWithAllUsersInYourCommand(IEnumerable<ShipBase> shipsDictionary, string battleId)
	{
		string id = BattleCommandChannelName + "." + battleId;
		string title = AstroLordsLocalization.getValue(BattleCommandChannelName) + "(#" + battleId + ")";
		// Same as the all-users channel, but members are limited to ships on our team.
		List<string> shipsList = GetRealUsersInMyCommandFromList(shipsDictionary);
		if (ChatModel.GetChannel(id) == null)
		{
			ChatChanel currChatChanel = ChatChanel.CreateBattleGroupChanel(id);
			currChatChanel.UpdateUsersOnThisChat(shipsList);
			PushMessageOnChatFromClientSystem(currChatChanel, title);
		}
		else
		{
			ChatModel.GetChannel(id).UpdateUsersOnThisChat(shipsList);
		}
	}
	
	public static void UnSubscribeFromActions()
	{
		NetworkCommandsProcessor.Instance.OnPushChatResponce -= OnMessageReceived;
	}
	
	class PlayersListObserver : IObserver
	{
		/// <summary>
		/// Any change in the observed list rebuilds the lobby channel membership.
		/// </summary>
		void IObserver.UpdateData(IObservable data)
		{
			OnBattleLobbyUsersListChanged();
		}
	}

	public static void SetChatMessagesMuted(bool muted)
	{
		ChatModel.IsChatMuted = muted;
	}

	public static void SetSystemMessagesMuted(bool muted)
	{
		// The system, join and other-language mutes are saved as settings and mirrored in
		// ChatModel. SetChatMessagesMuted sets only the ChatModel flag.
		SettingsController.SetSetting(SettingsController.SettingsEnum.ChatSystemMessagesMuted, muted);
		ChatModel.IsSystemMessagesMuted = muted;
	}

	public static void SetJoinMessagesMuted(bool muted)
	{
		SettingsController.SetSetting(SettingsController.SettingsEnum.ChatJoinMessagesMuted, muted);
		ChatModel.IsJoinMessagesMuted = muted;
	}

	public static void SetOtherLangsMuted(bool muted)
	{
		SettingsController.SetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted, muted);
		ChatModel.IsOtherLangsMessagesMuted = muted;
	}


	/// <summary>
	/// Returns true while the channel is under its send limit. The window starts at ServerTick
	/// minus InTime milliseconds. Messages are walked newest first with notifications skipped, and
	/// the walk stops at the first one older than the window, which relies on MessagesList being in
	/// time order. Example: a limit of 5 per 60000 ms with 5 messages in the last minute gives
	/// false.
	/// </summary>
	private static bool VerificationTimeLimit(ChatChanel chatModel){

		long time = 0;

		// Broadcast and SmartGroup have their own limits; Personal and Group share MaxMessage.
		if (chatModel.TypeChat == ChatType.Broadcast) {
			time = DeductUnixTime (AppGlobalVariables.ServerTick, ConfigChat.MaxMessageBroadcast.InTime);
		} 
		else if (chatModel.TypeChat == ChatType.SmartGroup) {
			time = DeductUnixTime (AppGlobalVariables.ServerTick, ConfigChat.MaxMessageSmartGroup.InTime);
		}
		else {
			time = DeductUnixTime (AppGlobalVariables.ServerTick, ConfigChat.MaxMessage.InTime);
		}


		int messageGen = 0;
		
		for (int n = chatModel.MessagesList.Count - 1; n >= 0; n--) {

			ChatMessage mess = chatModel.MessagesList [n];

			if(mess.IsNotification){
				continue;
			}

			if(mess.InTime > time){
				messageGen++;
			}else{
				break;
			}
			
		}
		
		if (chatModel.TypeChat == ChatType.Broadcast) {
			if(messageGen < ConfigChat.MaxMessageBroadcast.InTimeQuantity){
				return true;
			}
			
		} 
		else if (chatModel.TypeChat == ChatType.SmartGroup) {
			if (messageGen < ConfigChat.MaxMessageSmartGroup.InTimeQuantity) {
				return true;
			}
		}
		else {

			if(messageGen < ConfigChat.MaxMessage.InTimeQuantity){
				return true;
			}
		}
		
		return false;
	}


	public static long DeductUnixTime(long unixTime, long deductTime ){
		// The timestamp becomes a DateTime without zone offset, the milliseconds are subtracted,
		// and the result goes back to epoch milliseconds. For example, 100000 minus 40000 gives
		// 60000.
		DateTime deductDate = AppGlobalVariables.DateByTimestampWihtoutZoneOffset (unixTime) - TimeSpan.FromMilliseconds (deductTime);
		return ToUnixTime (deductDate);
	}

	public static long ToUnixTime(DateTime date)
	{
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
		// Milliseconds since the epoch built above; Convert.ToInt64 rounds fractional milliseconds
		// to the nearest whole value, ties to even.
		return Convert.ToInt64((date - epoch).TotalMilliseconds);
	}

	private static void AddMessageToAllChannels(ChatMessage mes)
	{
		foreach (ChatChanel chat in ChatModel.AllChanelList) 
		{
			// Each channel gets its own red system copy of the notice, and the event is raised
			// once per copy.
			ChatMessage message = new ChatMessage (chat, mes.TextMessage, Color.red, true);
			Debug.Log (message.Autor.Name);
			if (OnNewMessage != null)
			{
				OnNewMessage(message);
			}
		}
	}

	private static void PushMessageOnChatFromClientSystem(ChatChanel chanel, string text)
	{
		ChatMessage message = new ChatMessage(chanel, text, true);
		if (OnNewMessage != null)
		{
			OnNewMessage(message);
		}
	}
	
	private static void OnBattleLobbyUsersListChanged()
	{
		// Counted before the rejoin check, so a rejoin still updates BattleCount.
		if (PrevBattleId != ArenaModel.JoinedBattleId)
		{
			BattleCount++;
			PrevBattleId = ArenaModel.JoinedBattleId;
		}
		
		if (ArenaController.RejoiningBattle)
		{
			return;
		}
		
		string id = BattleLobbyChannelName;
		BattleLobbyPlayerModel currPlayerInLobby = ArenaModel.GetCurrPlayerInLobby();
		// With the current player in the lobby, the lobby channel is created or refreshed from
		// ArenaModel.Players; otherwise it is removed.
		if (currPlayerInLobby != null)
		{
			if (ChatModel.GetChannel(id) == null)
			{
				ChatChanel currChatChanel = ChatChanel.CreateBattleGroupChanel(id);
				currChatChanel.UpdateUsersOnThisChat(ArenaModel.Players);
			}
			else
			{
				ChatModel.GetChannel(id).UpdateUsersOnThisChat(ArenaModel.Players);
			}
		}
		else
		{
			ChatModel.RemoveFromAllChanelList(ChatModel.GetChannel(id));
		}
	}
	
	private static string GetIdFromCommandData(CommandData data)
	{
		string value = string.Empty;
		// Precedence is battleId, then battleTeamId, then battleSingleId. Returns an empty string
		// when none are present.
		if (data.ContainsKey("battleId"))
		{
			return data.GetString("battleId");
		}
		else if (data.ContainsKey("battleTeamId"))
		{
			return data.GetString("battleTeamId");
		}
		else if (data.ContainsKey("battleSingleId"))
		{
			return data.GetString("battleSingleId");			
		}

		return value;
	}
	
	private static List<BattleLobbyPlayerModel> GetRealUsersFromList(ArrayList userList)
	{
		List<BattleLobbyPlayerModel> list = new List<BattleLobbyPlayerModel>();
		
		for (int i = 0; i < userList.Count; i++)
		{
			list.Add(new BattleLobbyPlayerModel((CommandData)userList[i]));			
		}
		
		List<BattleLobbyPlayerModel> finalList = new List<BattleLobbyPlayerModel>();
		
		foreach (BattleLobbyPlayerModel player in list) 
		{
			// Entries with an empty UserName are left out.
			if (!player.UserName.Equals(string.Empty))
			{
				finalList.Add(player);
			}
		}
		
		return finalList;
	}
	
	private static List<string> GetRealUsersFromList(IEnumerable<ShipBase> shipsDictionary)
	{
		List<string> list = new List<string>();
		
		foreach (ShipBase ship in shipsDictionary)
		{
			// Keeps ships whose type value is below 1000 and that are not STARBASE. Their shown
			// names become the channel members.
			if ((int)ship.Type < 1000 && ship.Type != ShipType.STARBASE)
			{
				list.Add(ship.ShownShipName);
			}
		}
		
		return list;
	}
	
	private static List<string> GetRealUsersInMyCommandFromList(IEnumerable<ShipBase> shipsDictionary)
	{
		List<string> list = new List<string>();
		
		foreach (ShipBase ship in shipsDictionary)
		{
			if ((int)ship.Type < 1000 && ship.Type != ShipType.STARBASE && ship.OnOurTeam)
			{
				list.Add(ship.ShownShipName);
			}
		}
		
		return list;
	}
	
	public static void OnEnteredBattle()
	{
		DeleteOldChanels();
		
		// After battle entry the lobby channel is dropped. The break leaves the loop right after
		// the removal, so the changed list is not enumerated further.
		if (BattleClient.BattleEntered)
		{
			foreach (ChatChanel ch in ChatModel.AllChanelList)
			{
				if (ch.ChatId == ChatController.BattleLobbyChannelName)
				{
					ChatModel.RemoveFromAllChanelList(ch);
					break;
				}
			}
		}
	}
	
	public static void OnArenaShow()
	{
		DeleteOldChanels();
	}
	
	private static void DeleteOldChanels()
	{
		// Runs in the base scene, or in the fight scene before the battle is entered.
		if ((Scene.CurrentScene == "fight" && !BattleClient.BattleEntered) || Scene.CurrentScene == "base")
		{
			// Matches are collected first and removed in a second loop, so AllChanelList is not
			// changed while it is being enumerated.
			List<ChatChanel> modCopy = new List<ChatChanel>();
			foreach (ChatChanel ch in ChatModel.AllChanelList)
			{
				if (ch.TypeChat == ChatType.SmartGroup)
				{
					modCopy.Add(ch);
				}
			}
			
			foreach (ChatChanel ch in modCopy)
			{
				ChatModel.RemoveFromAllChanelList(ch);
			}
			modCopy.Clear();
			
			if (BattleCount > 0)
			{
				BattleCount--;
			}
		}
	}
	
	public static ChatUser GetUserOrCreate(string username)
	{
		ChatUser user = null;
		
		foreach (ChatUser chatMod in ChatModel.AllChatUsersList){
			// Names match case-insensitively, by upper-casing both. With no match, a new GAMER
			// user is built and returned.
			if (chatMod.Name.ToUpper() == username.ToUpper())
			{
				user = chatMod;
				break;
			}
		}
		
		if (user == null)
		{
			user = new ChatUser(username, ClientRoleType.GAMER);
		}
		
		return user;
	}
	
	public static void CreatePrivateChat(string username)
	{
		ChatUser userModel = GetUserOrCreate(username);
		
		Debug.Log(CheckIfWehavePrivateChanelWithUser(userModel));
		ChatChanel currChatChanel;
		// Reuses the user's first Personal channel when one exists; otherwise it creates one and
		// adds the user. Either way, that channel becomes the selected one.
		if (!CheckIfWehavePrivateChanelWithUser(userModel))
		{
			currChatChanel = ChatChanel.CreatePrivateChat(username);
			currChatChanel.AddUserToThisChat(userModel);
		}
		else
		{
			currChatChanel = GetPrivateChanelWithUser(userModel);
		}
		
		ChatModel.SelectedChatChanel = currChatChanel;
		
		if (ChatView.Instance != null)
		{
			ChatView.Instance.InputActivated = true;
		}
	}
	
	private static bool CheckIfWehavePrivateChanelWithUser(ChatUser user)
	{
		foreach (ChatChanel chatTest in user.ChanelsList)
		{
			if (chatTest.TypeChat == ChatType.Personal)
			{
				return true;
			}
		}
		
		return false;
	}
	
	private static ChatChanel GetPrivateChanelWithUser(ChatUser user)
	{
		foreach (ChatChanel chatTest in user.ChanelsList)
		{
			if (chatTest.TypeChat == ChatType.Personal)
			{
				return chatTest;
			}
		}
		
		return null;
	}

	/// <summary>
	/// The order of checks matters. A null channel hides the message, and administrator notices
	/// always show. Broadcast messages in another language hide when that setting is on, unless
	/// they are notifications. Blacklisted authors hide. The join text follows the join mute even
	/// if it is a notification. Other notifications follow the system mute, and everything else
	/// follows the chat mute.
	/// </summary>
	public static bool MessageShouldBeShown(ChatMessage message)
	{
		if (message.SubscriberToMessage == null)
		{
			return false;
		}
		if (message.SpecialNotificationsFromAdministrator)
		{
			return true;
		}
		else if (message.SubscriberToMessage.TypeChat == ChatType.Broadcast &&
		    message.Localization != AppGlobalVariables.ClientLanguage &&
		    SettingsController.GetSetting (SettingsController.SettingsEnum.ChatOtherLangsMuted) &&
		    !message.IsNotification)
		{
			return false;
		}
		else if (message.Autor.UserInBlackList)
		{
			return false;
		}
		else if (message.TextMessage == AstroLordsLocalization.getValue(JoinMessage))
		{
			return !ChatModel.IsJoinMessagesMuted;
		}
		else if (message.IsNotification)
		{
			return !ChatModel.IsSystemMessagesMuted;
		}
		return !ChatModel.IsChatMuted;
	}
}
