/*
 * Shows the conversation with one player: the avatar, a preview of the latest letter, optionally a
 * table of all letters, and an unread marker. It also shows add-to-contacts and add-to-ignore
 * buttons, each hidden once the player is in that list. Show sets the player, registers with
 * MailModel and draws the view. OnDisable unregisters and clears the name, so Show must be called
 * again after re-enabling. Buttons hand work to MailPopupView and MailController, and a complaint
 * sends the last incoming letter to the admins after a theme is picked and confirmed.
 */
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.UI.InternalMail;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AstroLords.InternalMail{
	public class MailDialogView : MonoBehaviour, IObserver 
	{
		#region Inspector fields
		[SerializeField]
		private AvatarView 						_interactingPlayer;
		[SerializeField]
		private MailLetterView					_lastLetterView;
		[SerializeField]
		private MailLetterView					_letterPrefab;
		[SerializeField]
		private UITable 						_lettersTable;
		[SerializeField]
		private UIDraggablePanel				_lettersDraggable;
		[SerializeField]
		private GameObject						_addToContactsParent;
		[SerializeField]
		private WaitingArrowWithBlackout		_addToContactsWaiting;
		[SerializeField]
		private GameObject						_addToIgnoreParent;
		[SerializeField]
		private WaitingArrowWithBlackout		_addToIgnoreWaiting;
		[SerializeField]
		private GameObject						_notReadParent;
		#endregion

		private string							_playerName;
		/// <summary>
		/// Display form of the name, possibly localized by MailLetterView. Model lookups and
		/// controller calls keep using the raw _playerName.
		/// </summary>
		private string							_shownPlayerName;
		private List< MailLetterView > 			_shownLetters = new List<MailLetterView>();
		#region Edit Mode
		[SerializeField]
		private GameObject						_editModeParent;
		[SerializeField]
		private GameObject 						_normalModeParent;
		[SerializeField]
		private UICheckbox						_selection;
		private bool							_editMode;
		#endregion

		
		void IObserver.UpdateData(IObservable data)
		{
			UpdateView();
		}

		public string PlayerName
		{
			get
			{
				return _playerName;
			}
		}
		
		public void Show(string playerName)
		{
			_playerName = playerName;
			_shownPlayerName = MailLetterView.LocalizeSenderIfNeeded(_playerName);
			_interactingPlayer.SetUser(_shownPlayerName);
			MailModel.Instance.AddObserver(this);
			
			if (_letterPrefab != null)
			{
				_letterPrefab.gameObject.SetActive(false);
			}
			UpdateView();
			// Forced, so a reused dialog view starts with its checkbox cleared and the normal
			// layout shown.
			EnableEditMode(false, true);
		}

		private void OnDisable()
		{
			MailModel.Instance.RemoveObserver(this);
			_playerName = string.Empty;
		}
		
		private void UpdateView()
		{
			
			// The letter count sizes the view pool, while the enumeration supplies the last letter
			// and the unread state.
			int count = MailModel.Instance.GetDialogLength(_playerName);
			IEnumerable< LetterModel > lettersToShow = MailModel.Instance.GetDialog(_playerName);

			LetterModel lastLetter = null;
			bool allViewed = true;
			if (lettersToShow != null)
			{
				// The last letter is the last one enumerated. allViewed turns false at the first
				// unread letter and stays false.
				foreach (LetterModel letter in lettersToShow)
				{
					lastLetter = letter;
					if (!letter.Viewed)
					{
						allViewed = false;
					}
				}
			}
			
			if (_lastLetterView != null)
			{
				_lastLetterView.gameObject.SetActive(lastLetter != null);
				if (lastLetter != null)
				{
					_lastLetterView.Show(lastLetter);
				}
			}
			
			if (_lettersTable != null)
			{
				AppUtils.AdjustViewsCount(_shownLetters,
				                          _lettersTable.gameObject, 
				                          _letterPrefab, 
				                          count);
				if (lettersToShow != null)
				{
					int i = 0;
					foreach (LetterModel letter in lettersToShow)
					{
						// Views are filled in reverse: with count 3, letter 0 goes to view 2 and
						// letter 2 to view 0. Each view is filled from GetLetter by index, so the
						// indexes stay in range only while no more letters are enumerated than
						// count.
						_shownLetters[count-i-1].Show(MailModel.Instance.GetLetter(_playerName, i));
						i++;
					}
				}
				MonoBehaviourInstance.RepositionAfterSmallDelay(_lettersTable);
				// The scroll reset is deferred by 0.2 s, and the null check covers the draggable
				// being destroyed in the meantime.
				MonoBehaviourInstance.ExecuteAfterDelay(0.2f,() =>
				                                        {
					if(_lettersDraggable != null)
					{
						_lettersDraggable.ResetPosition();
					}
				});
			}
						
			if (_addToContactsParent != null)
			{
				// Each button is shown only while the player is missing from that list.
				_addToContactsParent.SetActive(!MailModel.Instance.Contacts.Contains(_playerName));
			}
			
			if (_addToIgnoreParent != null)
			{
				_addToIgnoreParent.SetActive(!MailModel.Instance.IgnoreList.Contains(_playerName));
			}
			
			if (_notReadParent != null)
			{
				_notReadParent.SetActive(!allViewed);
			}
		}
				
		public void OnDetailsPressed()
		{
			// Opens the full dialog, then marks each unread letter in it as viewed.
			MailPopupView.Instance.OnShowDialogPressed(_playerName);
			MakeDialogViewed();
		}
	
		private void MakeDialogViewed()
		{
			IEnumerable< LetterModel > dialog = MailModel.Instance.GetDialog(_playerName);
			if (dialog != null)
			{
				foreach (LetterModel letter in dialog)
				{
					if (!letter.Viewed)
					{
						// Only letters that are still unread get a request, one per letter Id.
						MailController.SetViewed(letter.Id);
					}
				}
			}
		}

		public void OnReplyPressed()
		{
			MailPopupView.Instance.ShowWriteMessage(_playerName, false);
		}

		public void OnAddToContactsPressed()
		{
			_addToContactsWaiting.ShowWaiting();
			// The waiting arrow is hidden on success or failure alike.
			MailController.AddToContacts(_playerName, success => _addToContactsWaiting.Hide());
		}

		public void OnAddToIgnorePressed()
		{
			_addToIgnoreWaiting.ShowWaiting();
			MailController.AddToIgnore(_playerName, success => _addToIgnoreWaiting.Hide());
		}

		public bool Selected
		{
			get
			{
				return _selection.isChecked;
			}
		}
		
		public void EnableEditMode(bool enable, bool force)
		{
			
			// Same rule as the contact row: force reapplies the state and clears the checkbox even
			// when the flag matches.
			if(_editMode == enable && !force)
				return;
			
			_editMode = enable;
			
			if (_selection != null)
			{
				_selection.isChecked = false;
			}
			 if (_editModeParent != null)
				{
					_editModeParent.SetActive(enable);
					_normalModeParent.SetActive(!enable);
				}
		}
		public void OnComplainPressed()
		{
			// The order here fixes what selectedInd means in the callback below.
			var themes = new List<String>() 
			{
				AstroLordsLocalization.getValue ("IMAIL_COMPLAINT_INSULT"),
				AstroLordsLocalization.getValue ("IMAIL_COMPLAINT_SPAM"),
				AstroLordsLocalization.getValue ("IMAIL_COMPLAINT_AD"),
			};
			
			ElementSelectionPopup.Show(null, themes, null, 0, selectedInd =>
			                           {					
				// -1 means the selection was dismissed, so nothing is sent.
				if (selectedInd == -1){
					return;
				}
				
				string theme = themes[selectedInd];
				IEnumerable< LetterModel > dialog = MailModel.Instance.GetDialog(_playerName);
				LetterModel lastLetter = null;
				// Keeps the last incoming letter in enumeration order and skips outgoing letters.
				if (dialog != null)
				foreach (LetterModel letter in dialog)
				{
					if (letter.Incoming)
					{
						lastLetter = letter;
					}
				}
				
				string text;
				if (lastLetter != null)
				{
					// For example, a letter from A to current player B gives from:A, to:B and the
					// letter text on three lines.
					text = string.Format("from:{0}\nto:{1}\n{2}", lastLetter.Username, PlayerModel.CurrPlayerName, lastLetter.Text);
				}
				else
				{
					// With no incoming letter, the complaint still goes out with the theme and
					// empty text.
					text = string.Empty;
				}
				
				ConfirmationPopup.Show(confirmed =>
				                       {
					if (!confirmed)
					{
						return;
					}
					MailController.SendMailToAdmins(text, theme, isSuccess =>
					                                {
						// The alert is shown whatever isSuccess is.
						PopUpController.Instance.showAlertWithMessageKey("COMPLAIN_SENT", new object[]{});
					});
				}, AstroLordsLocalization.getValue("MAIL_COMPLAIN_CONFIRMATION"));			
			});
		}
	}
}
