/*
 * Popup that lists player names and lets the user pick one or search the server by name.
 * ShowSearch opens it, and Init loads the player's saved contacts from MailModel as the first
 * list. A search reads the input and checks its length, then applies the checkbox settings to
 * build the pattern. It passes the pattern to MailController.SearchContacts, and the reply
 * replaces the shown names. Clicking an item closes the popup and hands the chosen name to the
 * callback given to ShowSearch.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain.InternalMail;
using AstroLords.InternalMail;

namespace AstroLords.UI.InternalMail
{
	public class SearchView : MonoBehaviour
	{
		public UIInput userName;
		/// <summary>
		/// Set in Init and cleared in OnDisable, so it refers to the popup only while it is open
		/// and initialized.
		/// </summary>
		public static SearchView Instance { get; private set;}

		[SerializeField] private UILabel _title;
		public UILabel contactNotFoundLabel;

	   private SearchType _type;
		[SerializeField]
		private InputValidator	contactNameInputValidator;
		[SerializeField] private UITable _itemsTable;
		[SerializeField] private AstroLords.InternalMail.MailContactView _itemPrefab;
	   
		[SerializeField] private UICheckbox _regularSearchCheckbox;
		[SerializeField] private UICheckbox _startsWithSearchCheckbox;
		[SerializeField] private UICheckbox _strictSearchCheckbox;
	   
		private System.Action<List<string>> _onPlayersFound;
		private System.Action<List<string>> _onContactsSelected;
		private System.Action<string> _onRatingItemSelected;
		private ContactListType _searchType;
		private List<AstroLords.InternalMail.MailContactView> _shownItems = new List<AstroLords.InternalMail.MailContactView>();
		[SerializeField] private GameObject _settingsParent;
		
		private List<string>			_contacts = new List<string>();
		 
		/// <summary>
		/// Each time the popup is enabled, the search mode resets to regular search and the
		/// template item is hidden.
		/// </summary>
		void OnEnable()
		{
			if (contactNotFoundLabel != null)
			{
				contactNotFoundLabel.gameObject.SetActive(false);
			}

		   	ProfileConfig profileConfig = AstroLords.Configs.ConfigController.Instance.getConfig<ProfileConfig>();
		   	
			_itemPrefab.gameObject.SetActive(false);

			if (_regularSearchCheckbox != null)
			{
				_regularSearchCheckbox.isChecked = true;
			}
			if (_startsWithSearchCheckbox != null)
			{
				_startsWithSearchCheckbox.isChecked = false;
			}
			if (_strictSearchCheckbox != null)
			{
				_strictSearchCheckbox.isChecked = false;
			}

		}

		/// <summary>
		/// Resizes the item views to the number of names with AppUtils.AdjustViewsCount, then fills
		/// them in order; the not-found label shows when the list is empty.
		/// </summary>
		void UpdateView()
		{
			contactNotFoundLabel.gameObject.SetActive(_contacts.Count == 0);

			AppUtils.AdjustViewsCount(_shownItems, _itemsTable.gameObject, _itemPrefab, _contacts.Count, true, 0);
			for (int i = 0; i < _contacts.Count; i++)
			{
				_shownItems[i].Show(_contacts[i], OnSearchItemClick);
			}
			MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsTable);
		}

		public void OnFindContactsClick()
		{
			FindContacts(null);
		}
	   
		/// <summary>
		/// Empty input, or input shorter than 3 characters, ends the search without a request and
		/// reports an empty list to onPlayersFound; only the short case shows an alert.
		/// </summary>
		public void FindContacts(System.Action<List<string>> onPlayersFound)
		{
			if (string.IsNullOrEmpty(userName.text))
			{
				if (onPlayersFound != null)
				{
					onPlayersFound(new List<string>());
				}
				return;
			}
			if (contactNotFoundLabel != null)
			{
				contactNotFoundLabel.gameObject.SetActive(false);
			}
	     	if (userName.text.Length < 3)
      	{
       		PopUpController.Instance.showAlertWithMessageKey("SEARCH_CONTACT_MIN_LENGTH");
      		if (onPlayersFound != null)
      		{
      			onPlayersFound(new List<string>());
      		}
       		return;
     		}
			string pattern = userName.text.ToUpper();

			// Patterns are sent upper-cased: starts-with adds a leading ^, and strict wraps the
			// text in ^ and $. With both boxes checked, input abc becomes ^^ABC$.
			if (_startsWithSearchCheckbox != null && _startsWithSearchCheckbox.isChecked)
			{
				pattern = "^" + pattern;
			}
			
			if (_strictSearchCheckbox != null && _strictSearchCheckbox.isChecked)
			{
				pattern = "^" + pattern + "$";
			}
		  	
			// Stored so the asynchronous reply in onContactsFound can reach the caller; a later
			// search replaces it.
			_onPlayersFound = onPlayersFound;
			MailController.SearchContacts(pattern, onContactsFound);
		}
	   
		public static void ShowSearch(string title,System.Action<string> onItemSelected)
		{
			// Uses the NONE list type and the Init overload that takes a single-name callback.
			SearchView searchView = PopUpController.Instance.showPopUp("Rating/RatingSearch").GetComponent<SearchView>();
			searchView.Init(title, ContactListType.NONE, onItemSelected);
		}
		
		void Init(string title, ContactListType searchType, System.Action<List<string>> onContactsSelected)
		{
			Init(title, searchType);
			_onContactsSelected = onContactsSelected;
		}
	   
		void Init(string title, ContactListType searchType, System.Action<string> onRatingItemSelected)
		{
			Init(title, searchType);
			_onRatingItemSelected = onRatingItemSelected;
		}

		void Init(string title, ContactListType searchType)
		{
			if (contactNotFoundLabel != null)
			{
				contactNotFoundLabel.gameObject.SetActive(false);
			}

			if (_title != null)
			{
				_title.text = title;
			}
			_searchType = searchType;
			Instance = this;
			
			_contacts = new List<string>();
			foreach (string contact in MailModel.Instance.Contacts)
			{
				_contacts.Add(contact);
			}
			UpdateView();
		}
	   
		void OnDisable()
		{
			Instance = null;
		}

		/// <summary>
		/// The caller's callback runs before the shown list is replaced and redrawn.
		/// </summary>
		void onContactsFound(List<string> contacts)
		{
			if (_onPlayersFound != null)
			{
				_onPlayersFound(contacts);
			}
			_contacts = contacts;
			UpdateView();
		}

		public void OnCloseFindContactsPopUp()
		{
			PopUpController.Instance.closePopup();
		}

		/// <summary>
		/// The popup is closed before the selection callback runs.
		/// </summary>
		public void OnSearchItemClick(string name)
		{
			PopUpController.Instance.closePopup();
			if (_onRatingItemSelected != null)
			{
				_onRatingItemSelected(name);
			}
		}
		
		void InitSettigns()
		{
			if (_settingsParent != null)
			{
				_settingsParent.SetActive(false);
			}
		}
		
		void OnOpenSettingsPressed ()
		{
			if (_settingsParent != null)
			{
				_settingsParent.SetActive (true);
			}
		}
		
		void OnCloseSettingsPressed ()
		{
			if (_settingsParent != null)
			{
				_settingsParent.SetActive (false);
			}
		}
	}
}
