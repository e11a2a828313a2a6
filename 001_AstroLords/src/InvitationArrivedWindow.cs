/*
 * Shows a popup for an arriving battle invitation and handles its three buttons. Show ignores
 * invitations while a live battle is entered and no replay is playing. It closes the popup first
 * if a window was shown before, then opens a new one and fills the invitation row and count. Close
 * only closes the popup. Go to arena loads the fight scene, or exits the battle when already in
 * that scene. Accept joins the invited battle and opens the lobby on success.
 */
using AstroLords.Player;
using Arena;
using AstroLords;
using System;
using UnityEngine;

public class InvitationArrivedWindow : MonoBehaviour
{
    [SerializeField]
    InvintationItem _invitationView;

    [SerializeField]
    TwoButtonsOrOneInCenter _buttons;

    [SerializeField]
    UILabel _invitationsCount;

    private PresetBattleModel _invitation;

    /// <summary>
    /// Set by every Show and never cleared in this class, so after the first Show each later Show
    /// calls closePopup before opening a new popup.
    /// </summary>
    private static InvitationArrivedWindow Instance;

    private static Action<bool> onResponseCallback;

    public static void Show(PresetBattleModel invitation)
    {
        if (BattleClient.BattleEntered && !Battle.BattleRepeatController.ReplayIsPlaying)
        {
            return;
        }
        if (null != Instance)
        {
            PopUpController.Instance.closePopup();
        }
        Instance = PopUpController.Instance.showPopUp("Arena/InviteConfirmationPopup").GetComponent<InvitationArrivedWindow>();
        // The second flag passed to SetVisible is true outside the fight scene or while a replay
        // is playing.
        Instance._buttons.SetVisible(true, Scene.CurrentSceneName != "fight" || Battle.BattleRepeatController.ReplayIsPlaying);
        Instance._invitationView.SetInfoInRow(invitation);
        Instance._invitation = invitation;
        if (null != Instance._invitationsCount)
        {
            Instance._invitationsCount.text = ArenaModel.InvitationsCount.ToString();
        }
    }

    public void OnClosePressed() 
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Outside the fight scene, this loads the fight scene and switches the shown player back to
    /// the current player's first base if another player was shown. Inside the fight scene, it
    /// exits the battle instead.
    /// </summary>
    public void OnGoToArenaPressed()
    {
        PopUpController.Instance.closePopup();

        if(Scene.CurrentSceneName != "fight")
        {
            Scene.LoadScene("fight", false, false, null);

            if (BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
            {
                BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
            }
        }
        else
	    {
            BattleClient.ExitBattle();
	    }
    }

    /// <summary>
    /// The popup closes before the join result arrives. A failed join gives no further feedback
    /// here.
    /// </summary>
    public void OnAcceptPressed()
    {
        PopUpController.Instance.closePopup();
        ArenaController.JoinBattle(_invitation.ExistingId, delegate(bool success)
        {
            if (success)
            {
                BattleLobbyView.ShowFromPresetBattle();
            }
        });
    }
}
