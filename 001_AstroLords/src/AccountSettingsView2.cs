/*
 * Opens the profile account-settings pop-up with a chosen tab selected, Password by default. The
 * tab's enum order is the index, so Avatar selects tab 1.
 */
using UnityEngine;

public class AccountSettingsView2 : MonoBehaviour
{
    [SerializeField]
    private TabButtonsView _tabs;

    public enum Tabs
    {
        Password,
        Avatar,
        Name
    }

    public static void Show()
    {
        Show(Tabs.Password);
    }

    public static void Show(Tabs tab)
    {
        var win = PopUpController.Instance.showPopUpWithData("Profile/ProfileAccountSettingsPopup",
            ProfileController2.GetPersonalData(AstroLords.Player.PlayerModel.CurrPlayerName)).GetComponent<AccountSettingsView2>();
        win._tabs.SetSelected((int)tab);
    }
}
