/*
 * Shows whether arena battle invites are allowed and lists outgoing invitations, split across
 * every enabled copy of this button. Each enabled instance joins a shared static list and
 * subscribes to the players-list and outgoing-invitations observables, which call UpdateView.
 * OnDisable reverses both steps.
 */
using System;
using System.Collections.Generic;
using AstroLords;
using AstroLords.Observers;
using UnityEngine;

public class InviteButtonOnArena : MonoBehaviour, IObserver
{
	/// <summary>
	/// Holds only enabled buttons; an instance's index here decides which invitations it shows.
	/// </summary>
	private static List<InviteButtonOnArena> _instances = new List<InviteButtonOnArena>();

	[SerializeField]
	private GameObject _inviteAllowed;

	[SerializeField]
	private GameObject _inviteNotAllowed;

	[SerializeField]
	private GameObject _invitesParent;

	[SerializeField]
	private UILabel _invitedPlayers;

	void IObserver.UpdateData(IObservable data)
	{
		this.UpdateView();
	}

	private void OnClick()
	{
		InviteWindow.ShowInviteToBattle();
	}

	private void OnEnable()
	{
		// Added before UpdateView so IndexOf finds this instance and the stride counts it.
		InviteButtonOnArena._instances.Add(this);
		this.UpdateView();
		ArenaModel.PlayersListObservable.AddObserver(this);
		ArenaModel.OutcomingInvitationsObservable.AddObserver(this);
	}

	private void UpdateView()
	{
		bool inviteAllowed = ArenaController.InviteAllowed;
		if (this._inviteAllowed != null)
		{
			this._inviteAllowed.SetActive(inviteAllowed);
		}
		if (this._inviteNotAllowed != null)
		{
			this._inviteNotAllowed.SetActive(!inviteAllowed);
		}
		string text = string.Empty;
		if (this._invitesParent != null)
		{
			int num = InviteButtonOnArena._instances.IndexOf(this);
			// Round-robin split: with 2 enabled buttons and 5 invites, index 0 shows invites 0, 2
			// and 4, and index 1 shows 1 and 3.
			for (int i = num; i < ArenaModel.OutcomingInvites.Count; i += InviteButtonOnArena._instances.Count)
			{
				text = text + ArenaModel.OutcomingInvites[i] + "\n";
			}
			// The parent is hidden when this instance got no invites.
			this._invitesParent.SetActive(!string.IsNullOrEmpty(text));
			this._invitedPlayers.text = text;
		}
	}

	private void OnDisable()
	{
		ArenaModel.PlayersListObservable.RemoveObserver(this);
		ArenaModel.OutcomingInvitationsObservable.RemoveObserver(this);
		InviteButtonOnArena._instances.Remove(this);
	}
}
