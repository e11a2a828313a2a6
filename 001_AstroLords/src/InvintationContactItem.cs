/*
 * Shows one contact in an invite list. The invite button is hidden when the contact is already
 * invited. Pressing it shows a waiting indicator and hands the name and a completion callback to
 * the caller's handler. The callback hides the indicator, hides the button on success and keeps it
 * on failure.
 */
using System;
using Arena;
using UnityEngine;

public class InvintationContactItem : MonoBehaviour
{
    [SerializeField]
    UILabel _name;

    [SerializeField]
    WaitingArrowWithBlackout _waiting;
    
    [SerializeField]
    GameObject _buttonParent;

    string mName;
    Action<string, Action<bool>> _onInvitePressed;

    public void Show(string name, bool alreadyInvited, Action<string, Action<bool>> onInvitePressed)
    {
        mName = name;
        _name.text = mName;
        _buttonParent.SetActive(!alreadyInvited);
        _onInvitePressed = onInvitePressed;
    }

    void InviteClick()
    {
        _waiting.ShowWaiting();
        // The caller's handler must invoke the passed callback, or the waiting indicator stays
        // visible.
        _onInvitePressed(mName, SendInviteUserInBattleResponce);
    }

    private void SendInviteUserInBattleResponce(bool success)
    {
        _waiting.Hide();
        _buttonParent.SetActive(!success);
    }

}
