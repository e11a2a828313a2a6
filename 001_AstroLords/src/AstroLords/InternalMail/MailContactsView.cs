/*
 * Lists the player's mail contacts of one kind (common, clan or ignore), chosen in a combobox,
 * with one MailContactView row per name taken from MailModel. While enabled it observes MailModel
 * and rebuilds the rows on each notification. OnEnable resets the kind to common and leaves edit
 * mode. Adding opens a search and passes the chosen name to MailController. In edit mode the user
 * ticks rows and deletes them one request at a time. Adding and editing are disabled on the clan
 * tab.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.UI.InternalMail;
using UnityEngine;

namespace AstroLords.InternalMail{
	public class MailContactsView : MonoBehaviour, IObserver{
		
		#region dependencies
		[SerializeField]
		private MailContactView							_contactPrefab;
		[SerializeField]
		private UIDraggablePanel						_panel;
		[SerializeField]
		private UIGrid 									_contactsGrid;
		[SerializeField]
		private PopupListWithIcons						_contactsTypeSelection;
		[SerializeField]
		private GameObject								_emptyContactsParent;
		[SerializeField]
		private UIButton								_addContactsButton;
		[SerializeField]
		private WaitingArrowWithBlackout				_addContactWaiting;
		[SerializeField]
		private UIButton								_editButton;
		#endregion

		private int _shownContactTypeInd;
		private List< MailContactView > _shownContacts = new List<MailContactView>();
		
		/// <summary>
		/// Order matters: OnEnable builds the combobox labels from this list, so the combobox index
		/// is also an index here.
		/// </summary>
		private List<ContactListType> _contactTypes = new List<ContactListType>() 
		{
			ContactListType.COMMON,
			ContactListType.CLAN,
			ContactListType.IGNORE,
		};
		
		#region Edit Mode
		[SerializeField]
		private GameObject								_editModeParent;
		[SerializeField]
		private GameObject 								_normalModeParent;
		[SerializeField]
		private WaitingArrowWithBlackout				_removeWaiting;
		private bool									_editMode;
		#endregion
		
		void IObserver.UpdateData(IObservable data)
		{	
			UpdateView();
		}
		
		private ContactListType ShownContactType
		{
			get
			{
				return _contactTypes[_shownContactTypeInd];
			}
		}

		private void OnEnable()
		{			
			// The prefab is only a template for cloned rows, so it stays hidden.
			_contactPrefab.gameObject.SetActive(false);

			List< string > byType = new List< string >();
			foreach (ContactListType type in _contactTypes)
			{
				// Each label comes from a localization key built from the enum name, for example
				// IMAIL_CLAN_LABEL for ContactListType.CLAN.
				byType.Add(AstroLordsLocalization.getFormat("IMAIL_{0}_LABEL", type.ToString()));
			}

			_shownContactTypeInd = 0;
			_contactsTypeSelection.SetItems(null, byType, _shownContactTypeInd);
			
			// Registered here and removed in OnDisable, so model notifications rebuild the list
			// only while the view is enabled.
			MailModel.Instance.AddObserver(this);
			
			// Forced, so edit mode is cleared on each enable whatever the stored flag says.
			EnableEditMode(false, true);		
			UpdateView();
		}

		private void OnDisable()
		{
			MailModel.Instance.RemoveObserver(this);
		}
		
		public void OnContactTypeComboboxChanged()
		{
			_shownContactTypeInd = _contactsTypeSelection.SelectedInd;
			UpdateView();
		}
		
		/// <summary>
		/// Chooses the name list for the selected kind, resizes the row pool and refills every row.
		/// Show on each row also takes that row out of edit mode.
		/// </summary>
		private void UpdateView()
		{
			ReadonlyList< string > shownContactsNames = null;
			switch (ShownContactType)
			{
			case ContactListType.COMMON:
				shownContactsNames = MailModel.Instance.Contacts;
				break;
			case ContactListType.IGNORE:
				shownContactsNames = MailModel.Instance.IgnoreList;
				break;
			case ContactListType.CLAN:
				shownContactsNames = MailModel.Instance.GetClanContacts();
				break;
			}
			// The loop below indexes _shownContacts up to Count, so it relies on this call leaving
			// at least that many rows.
			AppUtils.AdjustViewsCount(_shownContacts, _contactsGrid.gameObject, _contactPrefab, shownContactsNames.Count);
			for (int i = 0; i < shownContactsNames.Count; i++)
			{
				_shownContacts[i].Show(shownContactsNames.GetValue(i));
			}
			
			_emptyContactsParent.SetActive(shownContactsNames.Count == 0);
			// Clan contacts can't be added or edited from here, so both buttons are disabled on
			// that tab, and OnAddContactPressed checks again.
			_addContactsButton.isEnabled = ShownContactType != ContactListType.CLAN;
			
			MonoBehaviourInstance.RepositionAfterSmallDelay(_contactsGrid);
			// Any refresh, including one caused by a deletion, leaves edit mode. The call is
			// unforced, so it does nothing if edit mode is already off.
			EnableEditMode(false, false);
			_editButton.isEnabled = ShownContactType != ContactListType.CLAN;
			if (_panel != null)
			{
				_panel.ResetPosition();
			}
		}
		
		public void OnAddContactPressed()
		{
			if (ShownContactType == ContactListType.CLAN)
			{
				return;
			}
			SearchView.ShowSearch(AstroLordsLocalization.getValue ("IMAIL_ADD_CONTACTS_WINDOW"), OnContactToAddSelected);
		}
		
		private void OnContactToAddSelected(string name)
		{
			_addContactWaiting.ShowWaiting();
			// Anything other than COMMON goes to the ignore list, because CLAN is stopped before
			// the search opens.
			if (ShownContactType == ContactListType.COMMON)
			{
				MailController.AddToContacts(name, OnAddContactResponse);
			}
			else
			{
				MailController.AddToIgnore(name, OnAddContactResponse);
			}
		}
		
		private void OnAddContactResponse(bool success)
		{
			// The result is not checked: the waiting arrow is hidden on success or failure.
			_addContactWaiting.Hide();
		}
		
		#region Edit Mode

		
		private void EnableEditMode(bool enable, bool force)
		{			
			if(_editMode == enable && !force)
				return;
			
			_editMode = enable;
			
			_editModeParent.SetActive(enable);
			_normalModeParent.SetActive(!enable);
			
			foreach (var item in _shownContacts)
			{
				item.EnableEditMode(enable, false);
			}
		}
		
		public void OnEditPressed()
		{
			EnableEditMode(true, false);
		}
		
		public void OnDoneEditPressed() 
		{
			EnableEditMode(false, false);
		}

		public void OnDeletePressed()
		{
			// Names are copied out of the rows before any request is sent, so later list refreshes
			// don't change what gets removed. With nothing selected, the completion runs at once.
			List < string > namesToDelete = new List<string>();
			foreach (var mailContactView in _shownContacts)
			{
				if (mailContactView.Selected)
				{
					namesToDelete.Add(mailContactView.PlayerName);
				}
			}
			
			_removeWaiting.ShowWaiting();
			RemoveContacts(namesToDelete, () =>
			               {
				_removeWaiting.Hide();
				EnableEditMode(false, false);
			});
		}

		/// <summary>
		/// Removes the names one request at a time from the end of the list, sending the next
		/// request only from the previous one's callback, then calls onComplete after the last. For
		/// [a, b, c] it removes c, then b, then a. Each request's result is ignored, and the
		/// caller's list ends up empty.
		/// </summary>
		private void RemoveContacts(List< string > namesToDelete, Action onComplete)
		{
			if (namesToDelete.Count == 0)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}
						
				string name = namesToDelete[namesToDelete.Count - 1];
				namesToDelete.RemoveAt(namesToDelete.Count - 1);
				// The selected kind is read again for each name. Since editing is disabled for
				// CLAN, anything but COMMON removes from the ignore list.
				if (ShownContactType == ContactListType.COMMON)
				{
					MailController.RemoveFromContacts(name, success => RemoveContacts(namesToDelete, onComplete));
				}
				else
				{
					MailController.RemoveFromIgnore(name, success => RemoveContacts(namesToDelete, onComplete));
				}
		}
		#endregion
	}
}
