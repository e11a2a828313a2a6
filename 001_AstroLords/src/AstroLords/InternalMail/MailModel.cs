/*
 * Holds the signed-in player's mail state as a static Instance that exists between CreateModel and
 * DeleteModel and stays empty until InitModel supplies the lists parsed by the controller. Dialogs
 * map another player's name to that conversation's letters, kept in timestamp order, and news
 * letters sit in their own list. The contact and ignore lists are exposed through read-only
 * wrappers built over the same lists. Mutating methods change the underlying collections, and most
 * of them call NotifyObservers so views can refresh.
 */
using System.Collections.Generic;
using System.Collections;
using AstroLords.Observers;
using AstroLords.Clans;

namespace AstroLords.InternalMail
{
	/// <summary>
	/// The main mail model. Holds contact and ignore lists, dialogs with other players and news letters.
	/// </summary>
	public class MailModel : Observable
	{
		public static MailModel Instance { get; private set; }
		
		public static void CreateModel()
		{
			Instance = new MailModel();
		}
		
		public static void DeleteModel()
		{
			Instance = null;
		}

		private List<string> _contacts;
		private List<string> _ignoreList;
		private Dictionary<string, List<LetterModel>> _dialogs;
		private List<LetterModel> _news;
		/// <summary>
		/// These wrappers are created in InitModel over the private lists and are null until then.
		/// </summary>
		public ReadonlyList<LetterModel> News;
		public ReadonlyList<string> Contacts;
		public ReadonlyList<string> IgnoreList;

		public MailModel()
		{
		}

		public void InitModel(List<string> contacts, List<string> ignoreList, Dictionary<string, List<LetterModel>> dialogs, List<LetterModel> news)
		{
			this._contacts = contacts;
			this._ignoreList = ignoreList;
			this._dialogs = dialogs;
			this._news = news;

			this.Contacts = new ReadonlyList<string>(this._contacts);
			this.IgnoreList = new ReadonlyList<string>(this._ignoreList);
			this.News = new ReadonlyList<LetterModel>(this._news);
			NotifyObservers();
		}
		
		/// <summary>
		/// Searches dialogs first and news only when searchNews is true; returns null when no
		/// letter has the id.
		/// </summary>
		public LetterModel GetLetter(string id, bool searchNews)
		{
			foreach (List<LetterModel> dialog in _dialogs.Values)
			{
				foreach (LetterModel dialogLetter in dialog)
				{
					if (dialogLetter.Id == id)
					{
						return dialogLetter;
					}
				}
			}
			
			if (searchNews)
			{
				foreach (LetterModel newsLetter in _news)
				{
					if (newsLetter.Id == id)
					{
						return newsLetter;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the letter at a position in a dialog, or null for an unknown player or an index
		/// at or past the end; with 3 letters, index 3 gives null.
		/// </summary>
		public LetterModel GetLetter(string otherPlayer, int ind)
		{
			List<LetterModel> letters;
			if (!_dialogs.TryGetValue(otherPlayer, out letters))
			{
				return null;
			}
			if (ind < letters.Count)
			{
				return letters[ind];
			}

			return null;
		}

		public int GetDialogLength(string otherPlayer)
		{
			List<LetterModel> letters;
			if (!_dialogs.TryGetValue(otherPlayer, out letters))
			{
				return 0;
			}
			return letters.Count;
		}

		public IEnumerable<LetterModel> GetDialog(string playerName)
		{
			if (_dialogs.ContainsKey(playerName))
			{
				return _dialogs[playerName];
			}
			return null;
		}

		public int DialogsCount
		{
			get
			{
				return _dialogs.Count;
			}
		}
	  
	  public IEnumerable<string> DialogPlayerNames
	  {
	     get
	     {
	        return _dialogs.Keys;
	     }
	  }

		/// <summary>
		/// The last letter is the newest because AddLetterToDialog keeps each dialog in ascending
		/// timestamp order; the dialog must exist and be non-empty.
		/// </summary>
		public long GetDialogLastUpdateTime(string playerName)
		{
			return _dialogs[playerName][_dialogs[playerName].Count-1].TimeStamp;
		}

		/// <summary>
		/// Built anew from the current clan's member names on each call; empty when the player has
		/// no clan.
		/// </summary>
		public ReadonlyList<string> GetClanContacts()
		{
			List<string> contacts = new List<string>();
			if (ClansModel.Instance.CurrClan != null)
			{
				foreach (ClanMemberModel clanMember in ClansModel.Instance.CurrClan.Members)
				{
					contacts.Add(clanMember.Name);
				}
			}
			return new ReadonlyList<string>(contacts);

		}

		public void RemoveDialog(string otherPlayer)
		{
			_dialogs.Remove(otherPlayer);
			NotifyObservers();
		}

		/// <summary>
		/// Removes the first dialog letter with this id and deletes a dialog that becomes empty; if
		/// no dialog letter matches, the news list is searched. It does not notify observers, so
		/// callers such as RemoveLetters do that themselves.
		/// </summary>
		public void RemoveLetter(string id)
		{
			LetterModel letterToRemove = null;
			
			foreach (KeyValuePair<string, List<LetterModel>> pair in _dialogs)
			{
				List<LetterModel> dialog = pair.Value;
				foreach (LetterModel letter in dialog)
				{
					if (letter.Id == id)
					{
						letterToRemove = letter;
						break;
					}
				}
				
				if(letterToRemove != null)
				{
					dialog.Remove(letterToRemove);
					if (dialog.Count == 0)
					{
						// The key is removed during enumeration and followed at once by return, so
						// the loop never continues over the changed dictionary.
						_dialogs.Remove(pair.Key);
						return;
					}
					break;
				}
			}

			
			// Try in news
			foreach (LetterModel newsLetter in _news)
			{
				if (newsLetter.Id == id)
				{
					letterToRemove = newsLetter;
					break;
				}
			}

			if (letterToRemove != null)
			{
				_news.Remove(letterToRemove);
				return;
			}	
		}
		public void AddLetter(LetterModel letter)
		{
			List<LetterModel> dialog;
			if (!_dialogs.TryGetValue(letter.Username, out dialog))
			{
				_dialogs.Add(letter.Username, new List<LetterModel>(){ letter });
			}
			else
			{
				AddLetterToDialog(dialog, letter);
			}
			NotifyObservers();
		}

		/// <summary>
		/// Walks back from the newest letter and inserts after the first one with an earlier
		/// timestamp. With timestamps [10,20,30], a new 25 goes in at index 2, giving
		/// [10,20,25,30]. A new 20 lands before the existing 20, and a letter older than all others
		/// goes to index 0.
		/// </summary>
		public static void AddLetterToDialog(List<LetterModel> dialog, LetterModel letter)
		{
			for (int i = dialog.Count - 1; i >= 0; i--)
			{
				if (dialog[i].TimeStamp < letter.TimeStamp)
				{
					dialog.Insert(i + 1, letter);
					return;
				}
			}

			dialog.Insert(0, letter);
		}

		/// <summary>
		/// true selects the contacts list, false the ignore list; duplicates are not checked.
		/// </summary>
		public void AddContact(string name, bool commonOrIgnore)
		{
			List<string> list = (commonOrIgnore ? _contacts : _ignoreList);
			list.Add(name);
			NotifyObservers();
		}

		public void RemoveContact(string name, bool commonOrIgnore)
		{
			List<string> list = (commonOrIgnore ? _contacts : _ignoreList);
			list.Remove(name);
			NotifyObservers();
		}

	  /// <summary>
	  /// Counts unviewed letters in dialogs only, not news, and returns 0 before InitModel.
	  /// </summary>
	  public int GetUnreadMessagesCount()
	  {
	      int count = 0;
	      if (_dialogs != null)
	         foreach (List<LetterModel> dialog in _dialogs.Values)
	         {
	            foreach (LetterModel letter in dialog)
	            {
	               if (!letter.Viewed)
	      count++;
	            }
	         }
	      
	      return count;
	  }

	}
}
