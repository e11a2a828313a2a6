/*
 * One row of a mail contact list. It shows a player's avatar and passes the player's name to an
 * optional tap callback. It can open a new message to that player, and in edit mode it shows a
 * checkbox that the list reads through Selected. Show puts the row back in normal mode.
 */
using AstroLords.Player;
using System;
using UnityEngine;

namespace AstroLords.InternalMail{
	public class MailContactView : MonoBehaviour {
		
		[SerializeField]
		private AvatarView 					_playerView;
		private Action<string>				_onPressed;
		[SerializeField]
		private GameObject 					_editModeParent;
		[SerializeField]
		private GameObject 					_normalModeParent;
		[SerializeField]
		private UICheckbox					_selection;
		private bool						_editMode;
		public string PlayerName
		{
			get
			{
				return _playerView.Username;
			}
		}

		
		public void Show(string playerName)
		{
			Show(playerName, null);
		}

		public void Show(string playerName, Action<string> onPressed)
		{
			_playerView.SetUser(playerName);
			_onPressed = onPressed;
			EnableEditMode(false, true);
		}
		
		public void OnWriteMessagePressed()
		{
			MailPopupView.Instance.ShowWriteMessage(_playerView.Username, false);
		}

		public void OnClick()
		{
			if (_onPressed != null)
			{
				_onPressed(_playerView.Username);
			}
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

			// force lets Show reapply normal mode even when the flag already matches, so a reused
			// row always starts with its checkbox cleared.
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

	}
}
