/*
 * Keeps exactly one of the three skill tabs open and routes every tab click through OnTabClick.
 * The weapon tab opens by default. While the current lord is hungry, the pilot tab is forced open
 * and the other tabs refuse to open.
 */
using AstroLords.Domain;
using AstroLords.UI;
using UnityEngine;

public class SkillTabsAvailability : DataObserverBehaviour
{
    [SerializeField] private UITab _pilotTab;
    [SerializeField] private UITab _weaponTab;
    [SerializeField] private UITab _leadershipTab;
    private bool _isCurrentGeneralHungry;

    private void Awake()
    {
        _pilotTab.onClick += OnTabClick;
        _weaponTab.onClick += OnTabClick;
        _leadershipTab.onClick += OnTabClick;

        CloseAllTabs();
        _weaponTab.SetActive(true);
    }

    protected override void DataHasChanged(string key, object data)
    {
        if (data == null)
        {
            return;
        }

        // The data must be a LordInfo; the as cast yields null for any other type.
        _isCurrentGeneralHungry = (data as LordInfo).IsHungry;

        // When the lord is not hungry, the tab that is already open stays as it is.
        if (_isCurrentGeneralHungry)
        {
            CloseAllTabs();
            _pilotTab.SetActive(true);
        }
    }

    private void OnTabClick(UITab tab)
    {
        // Any tab may open when the lord is not hungry.
        if (!_isCurrentGeneralHungry)
        {
            CloseAllTabs();
            tab.SetActive(true);
        }
        else if (tab != _pilotTab)
        {
            // While the lord is hungry, clicking another tab only raises an alert and leaves the
            // pilot tab open. Clicking the pilot tab itself does nothing.
            PopUpController.Instance.showAlertWithMessageKey("GENERAL_ISHUNGRY");
        }
    }

    private void CloseAllTabs()
    {
        _weaponTab.SetActive(false);
        _leadershipTab.SetActive(false);
        _pilotTab.SetActive(false);
    }
}
