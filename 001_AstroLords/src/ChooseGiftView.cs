/*
 * Runs the gift chooser popup. Three tabs select the friend, enemy or holiday gift list from
 * ProfileConfig, and a paginator splits that list into pages of _pageSize. Clicking a gift closes
 * this popup and opens the send popup addressed to the profile's player. Each enable subscribes to
 * tab and page events again and resets to the first tab and page.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Fractions;
using System.Linq;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;

public class ChooseGiftView : MonoBehaviour
{
    [SerializeField]
    private UITable _table;

    [SerializeField]
    private GiftConfigView _prefab;

    [SerializeField]
    private PaginationView _pagination;

    [SerializeField]
    private TabButtonsView _tabs;

    private int _shownTab;
    
    private int _shownPage;

    private List<GiftConfigView> _shownItems = new List<GiftConfigView>();

    [SerializeField]
    private int _pageSize = 30;

    public static void Show()
    {
        PopUpController.Instance.showPopUp("Profile/ProfileChooseGiftPopUp");
    }

    private void OnEnable()
    {
        // Keeps the template prefab object hidden.
        _prefab.gameObject.SetActive(false);
        _tabs.OnTabChanged += OnTabChanged;
        _pagination.OnPageChanged += OnPageChanged;
        OnTabChanged(0);
    }
    private void OnDisable()
    {
        _tabs.OnTabChanged -= OnTabChanged;
        _pagination.OnPageChanged -= OnPageChanged;
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    private List<ProfileConfigGiftInfo> GetGifts()
    {
        // Tab 2 and any other index return the holiday gifts.
        switch (_shownTab)
        {
            case 0: return AppFacade.ConfigController.getConfig<ProfileConfig>().GiftsForFriend;
            case 1: return AppFacade.ConfigController.getConfig<ProfileConfig>().GiftsForEnemy;
            case 2: return AppFacade.ConfigController.getConfig<ProfileConfig>().GiftsForHoliday;
            default: return AppFacade.ConfigController.getConfig<ProfileConfig>().GiftsForHoliday;
        }
    }

    private void OnTabChanged(int tab)
    {
        _shownTab = tab;
        List<ProfileConfigGiftInfo> g = GetGifts();
        // Half the page size per row, rounded up: a page size of 30 gives 15 columns, so a full
        // page fills two rows.
        _table.columns = Mathf.CeilToInt(_pageSize * 0.5f);
        // The page count rounds up, e.g. 31 gifts at page size 30 give 2 pages; an empty list
        // gives 0.
        _pagination.SetPagesCount(Mathf.CeilToInt(g.Count/(float)_pageSize),0);
        OnPageChanged(0);
    }

    private void OnPageChanged(int page)
    {
        _shownPage = page;
        List<ProfileConfigGiftInfo> g = GetGifts();
        // The callback indexes the full list g, so ind is a gift index within the whole list, not
        // a position on the page.
        AppUtils.ShowItemsPagedList(_shownPage, _pageSize, g.Count, _shownItems, _prefab, _table, (ind, view)=> 
        {
            view.Show(g[ind], OnGiftClicked);
        });
    }

    private void OnGiftClicked(ProfileConfigGiftInfo gift)
    {
        // The chooser closes before the send popup opens.
        PopUpController.Instance.closePopup();
        GiftConfigView.ShowSendPopup(gift, ProfileController.Instance.PlayerName);
    }
}
