/*
 * Reads chat limits, chat-lock kinds and chat-cause keys from server data into static fields.
 * Three Restrictions hold per-channel size and rate limits. LockChatDictionary maps each lock's
 * localization key to its LockChat, and CauseList keeps the cause keys in array order.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;


public class ConfigChat : BaseDataConfigInfo
{	
	public static Restrictions MaxMessage;
	public static Restrictions MaxMessageSmartGroup;
	public static Restrictions MaxMessageBroadcast;
	public static Dictionary<string, LockChat> LockChatDictionary;
	public static List<string> CauseList;

	public ConfigChat(CommandData data) : base(data)
	{	
		MaxMessage = new Restrictions(data.GetCommandData("maxMessage"));
		MaxMessageSmartGroup = new Restrictions(data.GetCommandData("maxMessageSmartGroup"));
		MaxMessageBroadcast = new Restrictions(data.GetCommandData("maxMessageBroadcast"));
		var chatCommand = data.GetCommandData("chatLocks");
		LockChatDictionary = new Dictionary<string, LockChat>();
		var index = 0;
		// index advances with the loop, so each LockChat's Name is the key at the same position as
		// field. Two locks with the same localization key make Add throw.
		foreach (var field in chatCommand.GetKeys())
		{
			var lockChat = new LockChat(chatCommand.GetCommandData(field), chatCommand.GetKeys()[index]);	
			index++;
			LockChatDictionary.Add(lockChat.LocalizeKey, lockChat);
		}

		CauseList = new List<string>();
		var chatCauseList = data.GetArray("chatCause");
		foreach (CommandData cause in chatCauseList)
		{
			CauseList.Add(cause.GetString("key"));
		}
	}
}

public class Restrictions
{
	public readonly int size;
	public readonly long InTime;
	public readonly int InTimeQuantity;

	public Restrictions(CommandData data)
	{
		size = data.GetInt("size");
		InTime = data.GetLong("inTime");
		InTimeQuantity = data.GetInt("inTimeQuantity");
	}
}

public class LockChat
{
	public string Name;
	public string LocalizeKey;
	public long Duration;

	public LockChat(CommandData data, string name)
	{
		Name = name;
		LocalizeKey = data.GetString("key");
		Duration = data.GetLong("duration");
		
	}
}
