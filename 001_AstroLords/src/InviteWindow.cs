/*
 * Popup that lists player names for invitation, in contacts or search-results mode, plus static
 * entry points that open a search dialog to invite a named player to an arena battle or to a clan.
 * Init stores the check for an existing invitation and the invite callback that every row
 * receives, shows the waiting indicator and hides the template prefab. OnFindContactsClick starts
 * a contact lookup, and its result hides the waiting indicator and fills the list through
 * ShowItems.
 */
using System;
using System.Collections.Generic;
using AstroLords.Clans;
using AstroLords.UI.InternalMail;
using UnityEngine;

public class InviteWindow : MonoBehaviour
{
	private Func<string, bool> _getInvitationExists;

	private Action<string, Action<bool>> _onInvitePressed;

	private bool _showLastBattleTeam;

	[SerializeField]
	private InvintationContactItem _invintationPrefab;

	[SerializeField]
	private UITable _table;

	[SerializeField]
	private SearchView _searchView;

	[SerializeField]
	private WaitingArrowWithBlackout _waitingItems;

	[SerializeField]
	private GameObject _contactsParent;

	[SerializeField]
	private GameObject _searchResultsParent;

	[SerializeField]
	private List<GameObject> _noItemsParents;

	private List<InvintationContactItem> _shownItems = new List<InvintationContactItem>();

	public static void ShowInviteToBattle()
	{
		SearchView.ShowSearch(AstroLordsLocalization.getValue("INVITE_TO_BATTLE_BUTTON"), delegate(string selectedName)
		{
			ArenaController.Invite(selectedName, null);
		});
	}

	public static void ShowInviteToClan()
	{
		SearchView.ShowSearch(AstroLordsLocalization.getValue("CLAN_INVITATIONS_POPUP_TITLE"), delegate(string name)
		{
			ClanController.SendInvite(name, null);
		});
	}

	private void Init(bool showLastBattleTeam, Func<string, bool> getInvitationExists, Action<string, Action<bool>> onInvitePressed)
	{
		this._showLastBattleTeam = showLastBattleTeam;
		this._getInvitationExists = getInvitationExists;
		this._onInvitePressed = onInvitePressed;
		this._waitingItems.ShowWaiting();
		// The prefab is only a template to clone from, so it stays inactive.
		this._invintationPrefab.gameObject.SetActive(false);
	}

	private void ShowItems(List<string> names, bool contactsOrSearch)
	{
		// contactsOrSearch true shows the contacts area, false the search results area.
		this._contactsParent.SetActive(contactsOrSearch);
		this._searchResultsParent.SetActive(!contactsOrSearch);
		foreach (GameObject current in this._noItemsParents)
		{
			// Every empty-list placeholder is shown only when there are no names.
			current.SetActive(names.Count == 0);
		}
		// Brings _shownItems to names.Count views before the loop below indexes it by that same
		// count.
		AppUtils.AdjustViewsCount<InvintationContactItem>(this._shownItems, this._table.gameObject, this._invintationPrefab, names.Count, true, 0);
		for (int i = 0; i < names.Count; i++)
		{
			// Each row gets its name, whether an invitation to it already exists, and the shared
			// invite callback.
			this._shownItems[i].Show(names[i], this._getInvitationExists(names[i]), this._onInvitePressed);
		}
		// Lays out the rows, then scrolls the draggable panel above the table back to its start.
		this._table.Reposition();
		this._table.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	private void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	public void OnFindContactsClick()
	{
		this._waitingItems.ShowWaiting();
		this._searchView.FindContacts(new Action<List<string>>(this.OnPlayersSearchCompleted));
	}

	private void OnPlayersSearchCompleted(List<string> contacts)
	{
		this._waitingItems.Hide();
		// The result is copied into a new list before it is displayed.
		List<string> list = new List<string>();
		foreach (string current in contacts)
		{
			list.Add(current);
		}
		this.ShowItems(list, false);
	}
}
