/*
 * The "play again" button of a battle's results: a click closes the results, leaves the battle
 * and creates a battle like the last one (LastBattleParamsManager).
 */
using UnityEngine;

public class PlayAgainButtonView : MonoBehaviour
{
    private void OnClick()
    {
        if (!LastBattleParamsManager.CanPlayAgain)
        {
            return;
        }
        PopUpController.Instance.closePopup();
        if (BattleClient.BattleEntered)
        {
            BattleClient.ExitBattle();
        }
        LastBattleParamsManager.PlayAgain();
    }
}
