/*
 * Routes requests for information about a game item to the matching popup. Show(EntityType)
 * chooses by the item's category. Buildings get GeneralInfoPopup2 and shells get WeaponInfoPopup.
 * Countable items get a shop info popup built from the shown player's counts on the shown base.
 * The remaining static methods forward to fixed GeneralInfoPopup entries, several with localized
 * title and description keys and an extra name argument, or to the shop info popup for lots and
 * cards.
 */
using AstroLords.Shop;
using UnityEngine;
using AstroLords.Player;

class InfoPopups
{
    public static void Show(EntityType type)
    {
        // With the one-argument overload, counts on base are shown by default.
        Show(type, Vector3.zero, true);
    }

    public static void Show(EntityType type, bool showCountsOnBase)
    {
        Show(type, Vector3.zero, showCountsOnBase);
    }

    public static void Show(EntityType type, Vector3 popupShift, bool showCountsOnBase)
    {
        var category = Entity.EntityTypeToCategory(type);
        switch (category)
        {
            case EntityCategory.Building:
                GeneralInfoPopup2.Show(type);
                break;
            case EntityCategory.Shell:
                // Every shell opens the weapon popup with the same fixed arguments and the shown
                // player's id.
                WeaponInfoPopup.Show(type, -1, -1, -1, false, BaseView2.ShownPlayer.Id);
                break;
            case EntityCategory.People:
            case EntityCategory.Microchip:
            case EntityCategory.Minibot:
            case EntityCategory.Resource:
            case EntityCategory.Currency:
                // When counts are shown and the storage capacity is not -1, the lot carries both
                // the count and the capacity, for example 350 of 1000. Otherwise it is built
                // without a capacity.
                if (showCountsOnBase && BaseView2.ShownBase.GetStorageCapacity(Entity.EntityTypeToCategory(type)) != -1)
                {
                    ShopItemInfoPopup.ShowEnumerableInfo(new ShopCountableLot(type, BaseView2.ShownPlayer.EntitiesCount(type, BaseView2.ShownBaseId), BaseView2.ShownBase.GetStorageCapacity(Entity.EntityTypeToCategory(type)), false));
                }
                else
                {
                    // When counts are turned off, -1 is passed in place of the player's real
                    // amount.
                    ShopItemInfoPopup.ShowEnumerableInfo(new ShopCountableLot(type, showCountsOnBase ? BaseView2.ShownPlayer.EntitiesCount(type, BaseView2.ShownBaseId) : -1, false));
                }
                break;
            default:
                // Any other category only logs an error, and no popup opens.
                Debug.LogError("InfoPopups.Show not implemented for item " + type);
                break;
        }
    }

    public static void ShowEnergy(bool showCountOnBase)
    {
        AstroLords.UI.GeneralInfoPopup.ShowEnergy(showCountOnBase);
    }

    public static void ShowShell(bool showCountOnBase)
    {
        AstroLords.UI.GeneralInfoPopup.ShowShells(showCountOnBase);
    }

    public static void ShowKillsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowKillsCount();
    }

    public static void ShowDeathesCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowDeathesCount();
    }

    public static void ShowExperianceInfo()
    {
        AstroLords.UI.GeneralInfoPopup.ShowExperianceInfo();
    }
    public static void ShowRewardInfo()
    {
        AstroLords.UI.GeneralInfoPopup.ShowRewardInfo();
    }

    public static void ShowTropheysCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowTropheysCount();
    }

    public static void ShowEarnedMicrochipsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedMicrochipsCount();
    }

    public static void ShowLostMinibotsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowLostMinibotsCount();
    }

    public static void ShowEarnedTritiumCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedTritiumCount();
    }

    public static void ShowEarnedMineralsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedMineralsCount();
    }

    public static void ShowEarnedCreditsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedCreditsCount();
    }

    public static void ShowCredisPerMinibotsCount()
    {
        // Unlike the plain forwarding methods above, these build the popup text here from
        // localization keys paired as _TITLE and _DESCRIPTION.
        AstroLords.UI.GeneralInfoPopup.Show(AstroLordsLocalization.getValue("END_FIGHT_CREDITS_PER_MINIBOT_TITLE"), AstroLordsLocalization.getValue("END_FIGHT_CREDITS_PER_MINIBOT_DESCRIPTION"), "damage-credits-big");
    }

    public static void ShowDestroyedMinibotsCount()
    {
        AstroLords.UI.GeneralInfoPopup.Show(AstroLordsLocalization.getValue("END_FIGHT_DESTROYED_MINIBOTS_TITLE")
            , AstroLordsLocalization.getValue("END_FIGHT_DESTROYED_MINIBOTS_DESCRIPTION")
            , "minibot_icon_damage");
    }

    public static void ShowEarnedCreditsForVictory()
    {
        AstroLords.UI.GeneralInfoPopup.Show(AstroLordsLocalization.getValue("END_FIGHT_CREDITS_FOR_VICTORY_TITLE")
            , AstroLordsLocalization.getValue("END_FIGHT_CREDITS_FOR_VICTORY_DESCRIPTION")
            , "win-mission");
    }

    public static void ShowShellsInfo()
    {
        AstroLords.UI.GeneralInfoPopup.Show(AstroLordsLocalization.getValue("END_FIGHT_SHELLS_TITLE")
            , AstroLordsLocalization.getValue("END_FIGHT_SHELLS_DESCRIPTION")
            , "ammo");
    }


    public static void ShowWithMainAdvisor(string title, string text)
    {
        // Passing only text selects the GeneralInfoPopup2 variant without a building type, which
        // turns on its _mainAdvParent panel.
        GeneralInfoPopup2.Show(title,
            text);
    }

    public static void Show(ShopIdentifiableLot lot)
    {
        AstroLords.Shop.ShopItemInfoPopup.ShowIdentifiableInfo(lot);
    }

    public static void Show(AstroLords.Cards.CardModel card)
    {
        // A card is wrapped in a ShopCardLot so it can use the same identifiable-item popup as
        // shop lots.
        AstroLords.Shop.ShopItemInfoPopup.ShowIdentifiableInfo(new ShopCardLot(card, false));
    }

}
