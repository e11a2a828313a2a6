/*
 * Exit button driven by NGUI's OnClick message. Builds with any of three distribution flags set
 * quit at once. Mobile UI asks for confirmation and then logs out, and every other build offers a
 * choice between quitting the game and leaving the account.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using UnityEngine;

/// <summary>
/// Unity script - a button, which will log a player out of the account and show a login screen
/// </summary>
public class LogOutButton : MonoBehaviour
{
    //кнопка показывает popup, потому что система не очень хорошо показывала попапы,
    //после показа попапа о выходе в главное меню, и показ второго попапа о выходе из игры.
    private void OnClick()
    {
        // These builds skip every popup and quit directly, without logging out first.
        if (AppGlobalVariables.ForEvvitra ||
            AppGlobalVariables.ForNorviVel ||
            AppGlobalVariables.ForSteam)
        {
            Application.Quit();
            return;
        }

        if (AppGlobalVariables.MobileUI)
        {
            ConfirmationPopup.Show(confirmed =>
            {
                if (confirmed)
                {
                    BaseModel.LogOut(true, true, false);
                }
            }, AstroLordsLocalization.getValue("EXIT_ACCOUNT_CONFIRMATION"));
        }
        else
        {
            ConfirmationPopup.ShowSelectBool(result =>
            {
                if (result)
                {
                    // True quits the game and false logs out; the option texts passed below must
                    // stay in that order to match this mapping.
                    Application.Quit();
                }
                else
                {
                    BaseModel.LogOut(true, true, false);
                }
            },
                                             AstroLordsLocalization.getValue("EXIT_GAME_OR_ACCOUNT_QUESTION"),
                                             AstroLordsLocalization.getValue("EXIT_GAME_OPTION"),
                                             AstroLordsLocalization.getValue("EXIT_ACCOUNT_OPTION"));
        }    
    }
}
