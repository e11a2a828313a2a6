using AstroLords.Battle;
using AstroLords.Player;
using UnityEngine;

/// <summary>
/// Decides which base navigation buttons are shown, depending on whether the base on screen belongs
/// to the current player.
/// </summary>
public class BaseButtonsVisibility
{
    /// <summary>
    /// True when no player is shown or the shown player is the current player.
    /// </summary>
    private static bool isShowButtons
    {
        get
        {
            if (BaseView2.ShownPlayer == null)
                return true;

            if (PlayerModel.CurrPlayer.Id == BaseView2.ShownPlayer.Id)
                return true;

            return false;
        }
    }

    /// <summary>
    /// False unless both players exist; after that it depends only on the current player's alien
    /// flag.
    /// </summary>
    private static bool IsAlien
    {
        get
        {
            if (BaseView2.ShownPlayer == null || PlayerModel.CurrPlayer == null)
                return false;
            if (PlayerModel.CurrPlayer.IsAlien)
                return true;
            return false;
        }
    }

    public static void HandleNavigationButtons(UIEventListener oortButton, UIEventListener arenaNavigationButton, UIEventListener hangarNavigationButton, UIEventListener baseNavigationButton)
    {
        // A null oort button returns early, leaving every other button unchanged.
        if (oortButton == null)
        {
            return;
        }

        GameObjectUtils.setActive(oortButton.gameObject, isShowButtons);
        GameObjectUtils.setActive(arenaNavigationButton.gameObject, isShowButtons);
        // The base button is always active and the hangar button is left as it is.
        GameObjectUtils.setActive(baseNavigationButton.gameObject, true);

        // Asks a parent to lay out its children again after visibility changes;
        // DontRequireReceiver allows for no listener.
        oortButton.SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
    }

}
