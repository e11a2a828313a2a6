/*
 * Static entry point that connects the mail UI to the server and to the shared MailModel
 * singleton. OnLogin must run first: it creates the model and requests the whole mail storage.
 * Once the reply is parsed into contact lists, per-player dialogs and news, it fills the model,
 * subscribes to mail notifications and raises OnMailLoaded. The other operations build a
 * CommandData request and send it through NetworkCommandsProcessor; when the response carries no
 * error they update MailModel.Instance, then report success to the caller's callback. OnLogout
 * unsubscribes and drops the model, so the model only exists between login and logout.
 */
using System.Collections.Generic;
using System.Collections;
using AstroLords.Clans;
using AstroLords.Configs;
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Notifications;
using AstroLords.Domain.Events;

namespace AstroLords.InternalMail
{
	/// <summary>
	/// Controller for working with internal mail.
	/// All operations with contact lists and mailboxes come through this controller.
	/// </summary>
	public static class MailController
	{
		/// <summary>
		/// Raised once the login storage reply has been parsed and the model initialized; not
		/// raised if the reply holds an error.
		/// </summary>
		public static event System.Action OnMailLoaded;
		/// <summary>
		/// Raised after a pushed mail notification has been stored in the model and forwarded to
		/// the advisor notifications.
		/// </summary>
		public static event System.Action<MailEventInfo> OnNewLetterReceived;
		
		public static void OnLogin()
		{
			// The model is created before the request is sent, so Instance exists but holds no
			// lists until InitModel runs in the reply handler.
			MailModel.CreateModel();

			CommandData request = new CommandData(ServerCommand.InternalMailGetStorage);

			NetworkCommandsProcessor.SendToServer(request,

				delegate(CommandData responseData, CommandData requestData)
				{
					// On an error reply the model stays uninitialized, and neither the
					// notification subscription nor OnMailLoaded happens.
					if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					{
						return;
					}

					CommandData storageData = responseData.GetCommandData("data");
					CommandData contactListsData = storageData.GetCommandDataOrNull("contactLists");
					// Contact lists arrive keyed by list name, and each entry is an object with a
					// username field.
					List<string> commonList = ParseContactsList(contactListsData.GetArray("COMMON"));
	         		List<string> ignoreList = ParseContactsList(contactListsData.GetArray("IGNORE"));
	         		
					// Mail boxes
					CommandData mailboxesData = storageData.GetCommandDataOrNull("mailBoxes");
					List<LetterModel> news = null;
					Dictionary<string, List<LetterModel>> dialogs = new Dictionary<string, List<LetterModel>>();
					if (mailboxesData != null)
					{
						foreach (string mailboxTypeString in mailboxesData.GetKeys())
						{
							// Each mailbox key is parsed as a MailBoxType name; letters in the
							// DELETED box are never loaded into the model.
							MailBoxType boxType = (MailBoxType)System.Enum.Parse(typeof(MailBoxType), mailboxTypeString);
							if (boxType == MailBoxType.DELETED)
							{
								continue;
							}

							// Every box except OUTBOX counts as incoming, so INBOX and NEWS
							// letters are marked incoming.
							bool isIncoming = (boxType != MailBoxType.OUTBOX);
			         		CommandData mailBoxData = mailboxesData.GetCommandData(mailboxTypeString);
							ArrayList items = mailBoxData.GetArray("items");

							List<LetterModel> letters = new List<LetterModel>();
							foreach (CommandData letterData in items)
							{
								letters.Add(ParseLetter(letterData, isIncoming));
							}

							// NEWS letters are kept in a separate list; letters from the other
							// boxes are grouped into dialogs keyed by the other player's name,
							// mixing incoming and outgoing letters in one conversation.
							if (boxType == MailBoxType.NEWS)
							{
								news = letters;
							}
							else
							{
								foreach (LetterModel letter in letters)
								{
									if (!dialogs.ContainsKey(letter.Username))
									{
										dialogs.Add(letter.Username, new List<LetterModel>() { letter });
									}
									else
									{
										List<LetterModel> dialog = dialogs[letter.Username];
										// AddLetterToDialog inserts by timestamp, so each dialog
										// ends up sorted oldest first whatever order the boxes and
										// letters arrive in.
										MailModel.AddLetterToDialog(dialog, letter);
									}
								}
							}
						}
					}

					// With no NEWS box the model still gets an empty list, so News is not null
					// after a successful load.
					if (news == null)
					{
						news = new List<LetterModel>();
					}

				 	MailModel.Instance.InitModel(commonList, ignoreList, dialogs, news);
	      			// Subscribing only after InitModel means pushed letters are handled only once
	      			// the dialogs exist.
	      			NotificationManager.MailNotificationReceived += OnMailReceived;

					if (OnMailLoaded != null)
					{
	         			OnMailLoaded();
	         		}
		      	});
			
		}

		/// <summary>
		/// Turns one server letter object into a LetterModel; the username is upper-cased before it
		/// is stored.
		/// </summary>
		private static LetterModel ParseLetter(CommandData letterData, bool incoming)
		{
			string username = letterData.GetString("username").ToUpper();
			string text = letterData.GetString("text");
			string id = letterData.GetString("letterId");
			long date = letterData.GetLong("date");
			bool viewed = letterData.GetBool("checked");
			return new LetterModel(id, username, text, date, incoming, viewed);
		}

		private static List<string> ParseContactsList(ArrayList contactsData)
		{
			List<string> players = new List<string>();
			foreach (CommandData contactData in contactsData)
			{
				players.Add(contactData.GetString("username"));
			}

			return players;
		}

		public static void OnLogout()
		{
			// Unsubscribing before the model is dropped keeps later mail notifications from being
			// handled without a model.
			NotificationManager.MailNotificationReceived -= OnMailReceived;
			MailModel.DeleteModel();
		}

		public static void Update()
		{
		}

		/// <summary>
		/// Only MailEventInfo notifications are handled; any other event type is ignored.
		/// </summary>
		private static void OnMailReceived(BaseEventInfo newEvent)
		{
			MailEventInfo mailEvent = newEvent as MailEventInfo;
			if (mailEvent == null)
			{
				return;
			}

			// A pushed letter is treated as incoming and unviewed, then added to the sender's
			// dialog.
			LetterModel letter = new LetterModel(mailEvent.MailId, mailEvent.username, mailEvent.Text, mailEvent.Date, true, false);
			MailModel.Instance.AddLetter(letter);
			AdvisorNotificationController.Instance.OnMailReceived(letter.Id, letter.LocalizedText);

			if (OnNewLetterReceived != null)
			{
				OnNewLetterReceived(mailEvent);
			}
		}

		/// <summary>
		/// The three public senders all funnel into the private SendMail: mass mail has no
		/// recipient, and admin mail goes to ADMINISTRATION with a destination type.
		/// </summary>
		public static void SendMail(string player, string text, bool copyToClan, bool copyToUnion, System.Action<bool> onResponse)
		{
			SendMail(player, text, false, copyToClan, copyToUnion, string.Empty, onResponse);
		}

		public static void SendMassMail(string text, System.Action<bool> onResponse)
		{
			SendMail(string.Empty, text, true, false, false, string.Empty, onResponse);
		}
		
		public static void SendMailToAdmins (string text, string destinationType, System.Action<bool> onResponse) {
			
			SendMail ("ADMINISTRATION", text, false, false, false, destinationType, onResponse);
			
		}

		/// <summary>
		/// Picks the command: InternalMailSend by default, InternalMailFromAdministration for mass
		/// mail, and InternalMailAdministration whenever a destination type is given, which
		/// overrides mass mail. Example: SendMailToAdmins passes a destination type, so the
		/// administration command is used.
		/// </summary>
		private static void SendMail(string player, string text, bool massMail, bool copyToClan, bool copyToUnion, string destinationType, System.Action<bool> onResponse)
		{
			ServerCommand command = ServerCommand.InternalMailSend;
			if (massMail)
			{
				command = ServerCommand.InternalMailFromAdministration;
			}
			if (!string.IsNullOrEmpty(destinationType))
			{
				command = ServerCommand.InternalMailAdministration;
			}

			CommandData request = new CommandData(command);
			// An empty recipient, as in mass mail, leaves interactingUserName out of the request.
			if (!string.IsNullOrEmpty(player))
			{
				request.SetString("interactingUserName", player);
			}
			request.SetString("text", text);
			request.SetString("theme", "Theme");
			if (massMail)
			{
				request.SetBool("massMailing", true);
			}
			if (!string.IsNullOrEmpty(destinationType))
			{
				request.SetString("destinationType", destinationType);
			}
			request.SetBool("copyToClan", copyToClan);
			request.SetBool("copyToUnion", copyToUnion);

			NetworkCommandsProcessor.SendToServer(request,
				delegate(CommandData responseData, CommandData requestData)
				{
					// The reply's data is parsed as an outgoing letter and added to the
					// recipient's dialog; the callback runs even on error, with the response's
					// success flag.
					if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					{
						CommandData letterData = responseData.GetCommandData("data");
						LetterModel letter = ParseLetter(letterData, false);
						MailModel.Instance.AddLetter(letter);
					}

					if (onResponse != null)
					{
						onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
					}
				}
			);
		}

		/// <summary>
		/// The mailbox comes from the local model: a letter found in a dialog maps to INBOX or
		/// OUTBOX by direction, and one not found there is assumed to be a NEWS letter.
		/// </summary>
		public static void SetViewed(string id)
		{
			LetterModel letter = MailModel.Instance.GetLetter(id, false);
			MailBoxType boxType = (letter != null ? (letter.Incoming ? MailBoxType.INBOX : MailBoxType.OUTBOX) : MailBoxType.NEWS);

			CommandData request = new CommandData(ServerCommand.InternalMailSetChecked);
			request.SetInt("mailBoxTypeId", (int)boxType);
			request.SetString("letterId", id);

			NetworkCommandsProcessor.SendToServer(request,
				delegate(CommandData responseData, CommandData requestData)
				{
					if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					{
						// News is searched here as well, because the letter may be a news letter;
						// it is marked viewed locally only after the server confirms.
						letter = MailModel.Instance.GetLetter(id, true);
						letter.SetViewed();
					}
				}
			);
		}
		
		/// <summary>
		/// Deletes a whole dialog with two sequential requests, incoming letters from INBOX first
		/// and outgoing ones from OUTBOX second; the callback gets true only if both succeed. For a
		/// player with no dialog it returns without calling onResponse.
		/// </summary>
		public static void RemoveDialog(string player, System.Action<bool> onResponse)
		{
			IEnumerable<LetterModel> dialog = MailModel.Instance.GetDialog(player);
			if (dialog == null)
			{
				return;
			}

			List<string> ids = new List<string>();
			List<string> outcomingIds = new List<string>();
			foreach (LetterModel letter in dialog)
			{
				if (letter.Incoming)
				{
					ids.Add(letter.Id);
				}
				else
				{
					outcomingIds.Add(letter.Id);
				}
			}

			RemoveLetters(ids, MailBoxType.INBOX, 
				delegate(bool success)
				{
					// The OUTBOX removal runs even when the INBOX removal failed.
					RemoveLetters(outcomingIds, MailBoxType.OUTBOX,
						delegate(bool success2)
						{
							if (onResponse != null)
							{
								onResponse(success && success2);
							}
						}
					);
				}
			);
		}

		/// <summary>
		/// Sends one delete request for all ids in the given mailbox; with no ids it reports
		/// success at once without contacting the server.
		/// </summary>
		public static void RemoveLetters(IEnumerable<string> ids, MailBoxType mailbox, System.Action<bool> onResponse)
		{
			CommandData request = new CommandData(ServerCommand.InternalMailDelete);
			request.SetInt("mailBoxTypeId", (int)mailbox);
			ArrayList array = new ArrayList();
			foreach (string id in ids)
			{
				array.Add(id);
			}
			if (array.Count == 0)
			{
				if (onResponse != null)
				{
					onResponse(true);
				}
				return;
			}

			request.SetArray("letters", array);

			NetworkCommandsProcessor.SendToServer(request,
				delegate(CommandData responseData, CommandData requestData)
				{
					if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					{
						// Local removal happens only after the server confirms, and observers are
						// notified once after every id is removed, inside the batch change.
						MailModel.Instance.StartBatchChange();

						// The ids sequence is enumerated a second time here: once when building
						// the request and again after the reply.
						foreach (string id in ids)
						{
							MailModel.Instance.RemoveLetter(id);
						}
						MailModel.Instance.NotifyObservers();

						MailModel.Instance.EndBatchChange();
					}

					if (onResponse != null)
					{
						onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
					}
				}
			);
		}

		// Contacts
		public static void AddToContacts(string player, System.Action<bool> onResponse)
		{
			// The bool chooses the list: true means the COMMON contacts, false the IGNORE list;
			// the four public contact methods differ only in this flag.
			AddToContacts(player, true, onResponse);
		}

		public static void RemoveFromContacts(string player, System.Action<bool> onResponse)
		{
			RemoveFromContacts(player, true, onResponse);
		}

		public static void AddToIgnore(string player, System.Action<bool> onResponse)
		{
			AddToContacts(player, false, onResponse);
		}

		public static void RemoveFromIgnore(string player, System.Action<bool> onResponse)
		{
			RemoveFromContacts(player,false, onResponse);
		}
		
		private static void AddToContacts(string player, bool commonOrIgnore, System.Action<bool> onResponse)
		{
			// Names that MailLetterView treats as localized messages are refused locally with an
			// alert and a false callback, and no request is sent.
			if (MailLetterView.MessageShouldBeLocalized(player))
			{
				if (onResponse != null)
				{
					onResponse(false);
				}
				PopUpController.Instance.showAlertWithMessageKey("ADMIN_CANT_BE_ADDED");
				return;
			}

			CommandData request = new CommandData(ServerCommand.InternalMailAddContact);
			request.SetInt("contactListTypeId", (commonOrIgnore ? (int)ContactListType.COMMON : (int)ContactListType.IGNORE));
			ArrayList players = new ArrayList();
			players.Add(player);
			request.SetArray("contacts", players);

			NetworkCommandsProcessor.SendToServer(request,
				delegate(CommandData responseData, CommandData requestData)
				{
					if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					{
						// The model is only updated after the server accepts the change.
						MailModel.Instance.AddContact(player, commonOrIgnore);
					}

					if (onResponse != null)
					{
						onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
					}
				}
			);
		}

		private static void RemoveFromContacts(string player, bool commonOrIgnore, System.Action<bool> onResponse)
		{
			CommandData request = new CommandData(ServerCommand.InternalMailDeleteContact);
			request.SetInt("contactListTypeId", (commonOrIgnore ? (int)ContactListType.COMMON : (int)ContactListType.IGNORE));
			request.SetString("interactingUserName", player);

			NetworkCommandsProcessor.SendToServer(request,
				delegate(CommandData responseData, CommandData requestData)
				{
					if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					{
						MailModel.Instance.RemoveContact(player, commonOrIgnore);
					}

					if (onResponse != null)
					{
						onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
					}
				}
			);
		}

		/// <summary>
		/// Asks the server for user names matching the pattern; on an error reply the callback
		/// still runs, with an empty list.
		/// </summary>
		public static void SearchContacts(string namePattern, System.Action<List<string>> onResponse)
		{
			CommandData request = new CommandData(ServerCommand.ProfileFindUserNamesByPattern);
			request.SetString("name", namePattern);

			NetworkCommandsProcessor.SendToServer(request,
				delegate(CommandData responseData, CommandData requestData)
				{
					List<string> contacts = new List<string>();
					if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					{
						ArrayList data = responseData.GetArray("data");
						foreach (CommandData contactInfoData in data)
						{
							contacts.Add(contactInfoData.GetString("name"));
						}
					}

					if (onResponse != null)
					{
						onResponse(contacts);
					}
				}
			);
		}
	}
}
