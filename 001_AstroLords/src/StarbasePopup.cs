/*
 * Shows the starbase of the currently shown base: level, cannon count, health, shell stock, switch
 * state and the progress of a running upgrade, with tabs for cards and statistics. OnEnable
 * publishes the instance, binds to BaseView2.ShownBase.Starbase, draws the main info, opens the
 * first tab and registers as an observer. Each starbase notification redraws the main info.
 * OnDisable unregisters and clears the reference. Upgrade progress is refreshed every frame in
 * Update rather than through notifications, so the countdown moves between notifications.
 */
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Buildings.View;
using Astrolords.Datatypes;
using AstroLords.Player;
using System;
using AstroLords.Shop;
using AstroLords.Base.Buildings;

public class StarbasePopup : MonoBehaviour, IObserver
{
    private IReadonlyStarbaseModel _starbase;
    private bool _shownEquippingAllowed = false;

    [SerializeField] StarbaseSwitchView _switch;
    [SerializeField] UISprite _ico;
    [SerializeField] UILabel _level;
    [SerializeField] UILabel _cannonsCount;
    [SerializeField] UILabel _hp;
    [SerializeField] UILabel _shellsCountAndLimit;
    [SerializeField] UISlider _shellsSlider;
    [SerializeField] UITabControl _tabButtons;
    [SerializeField] GameObject _upgradeProgressParent;
    [SerializeField] UILabel _upgradeProgressLabel;
    [SerializeField] UISlider _upgradeProgressSlider;
    [SerializeField] CardsDraggingView _cardsDragging;
    [SerializeField] StarbaseStatisticView _statisticsView;

    /// <summary>
    /// Holds the most recently enabled popup and is not cleared on disable.
    /// </summary>
    public static StarbasePopup Instance { get; private set; }

    public static void Show()
    {
        PopUpController.Instance.showPopUp("Hangar/StarbaseInfoPopup");
    }

    private void OnEnable()
    {
        Instance = this;
        _starbase = BaseView2.ShownBase.Starbase;
        ShowMainInfo();
        // True only at FULL_CONTROLL access or higher.
        _shownEquippingAllowed = BaseView2.ShownBase.AccessLevel >= AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL;
        _tabButtons.SetActiveTab(0);        
        InitArmoryTab();
        _starbase.AddObserver(this);
    }

    private void OnDisable()
    {
        _starbase.RemoveObserver(this);
        _starbase = null;
    }

    private void Update()
    {
        UpodateUpgradeProgress();
    }

    private void ShowMainInfo()
    {
        // Reads ShownBase again instead of _starbase, so the shown base must still be set whenever
        // a notification arrives.
        IReadonlyStarbaseModel starbase = BaseView2.ShownBase.Starbase;
        bool isDeuterium;
        _ico.spriteName = AtlasManager.GetBuildingPictureName(starbase.BuildingType, starbase.Level, out isDeuterium);
        _ico.color = isDeuterium ? Assets.Scripts.AstroLords.Config.AppGlobalConstants.DeuteriumColor : Color.white;

        _level.text = starbase.Level.ToString();
        _cannonsCount.text = starbase.ExistingCannonsCount.ToString();
        _hp.text = starbase.HealthLimit.ToString();
        _shellsCountAndLimit.text = string.Format("{0}/{1}", starbase.ShellsCount, starbase.WeaponLimit);
        // The fill ratio of shells against the limit, clamped to 0..1. For example, 30 shells with
        // a limit of 40 gives 0.75.
        _shellsSlider.sliderValue = Mathf.Clamp01((float)starbase.ShellsCount / starbase.WeaponLimit);

        _switch.Init(starbase.Switch);
    }

    private void UpdateView()
    {
        ShowMainInfo();
    }

    public void UpdateData(IObservable data)
    {
        UpdateView();
    }

    private void InitArmoryTab()
    {

    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnShopClick()
    {
        ShopView2.Show(ProductCategory.BASIC, _starbase.BaseId);
    }

    private void UpodateUpgradeProgress()
    {
        if (_starbase.CurrentProcessType != Assets.Scripts.Datatypes.ProcessType.UPGRADE)
        {
            _upgradeProgressParent.SetActive(false);
            return;
        }

        _upgradeProgressParent.SetActive(true);
        _upgradeProgressLabel.text = _starbase.CurrProcessConveyor.RemainingTime.ToDayHourMinutesSecondsString(3);
        _upgradeProgressSlider.sliderValue = _starbase.CurrProcessConveyor.Progress;
    }

    public void OnUpgradePressed()
    {
        // Presses during a running upgrade are ignored, so the upgrade or branch dialog opens only
        // when no upgrade is in progress.
        if (_starbase.CurrentProcessType != Assets.Scripts.Datatypes.ProcessType.UPGRADE)
        {
            BuildingPopup.ShowUpgradeOrChangeBranch(_starbase.Id);
        }
    }

    public void OnCardsTabShown()
    {
        // The cards dragging view is optional in the prefab. When present, it is bound to the
        // starbase's base and owning player each time the tab opens.
        if (_cardsDragging != null)
        {
            _cardsDragging.InitStarbase(_starbase.BaseId, _starbase.PlayerId);
        }
    }

    public void OnRadarsTabShown()
    {

    }

    public void OnStatisticsTabShown()
    {
        _statisticsView.Init(_starbase);
    }
}
