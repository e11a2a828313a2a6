/*
 * A friend list entry for a friend who does not play yet: its invite button sends a Facebook
 * invite for the bound friend, and clicks before a friend is set do nothing.
 */
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Services;

public class DiplomacySocialFriendItem : DiplomacyFriendItem
{
    [SerializeField] private UIEventListener _inviteButton = null;

    void Start()
    {
        _inviteButton.onClick += OnInviteButtonClicked;
    }

    private void OnInviteButtonClicked(GameObject go)
    {
        if (_friend == null)
            return;

        FacebookController.Instance.InviteFriend(_friend);
    }
}
