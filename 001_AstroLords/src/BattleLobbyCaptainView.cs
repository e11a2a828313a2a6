/*
 * The captain of a lobby player's row: the player's own row shows the lord chosen for the battle
 * (or the lord the player is ready with); rows of other players show no captain details.
 */
using Arena;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public class BattleLobbyCaptainView : MonoBehaviour
{
    [SerializeField]
    private CaptainView _captain;

    public void UpdateView(BattleLobbyPlayerModel player)
    {
        if (_captain == null || player == null)
        {
            return;
        }

        LordInfo lord = null;
        if (player.IsCurrent && PlayerModel.CurrPlayer != null)
        {
            lord = player.LordId != -1 ? PlayerModel.CurrPlayer.GetGeneralById(player.LordId, false) : null;
            if (lord == null)
            {
                lord = ArenaModel.CurrentGeneralForBattle;
            }
        }

        _captain.gameObject.SetActive(lord != null);
        if (lord != null && _captain.ShownCaptainId != lord.Id)
        {
            _captain.SetObservedCaptain(lord);
        }
    }
}
