/*
 * Drives the scene's main button bar. Each public handler opens a popup or window, while the rest
 * switch between the basic, caps and buildings panels and show either the own-base or the
 * inspected-base controls. OnEnable resets to the buildings panel, shows the parent matching the
 * current scene and registers with BaseView2.ShownBaseChanges; its notifications call UpdateData
 * and so UpdateView. OnDisable unregisters. UpdateView depends on the shown base's access level,
 * so it runs again on every shown-base change.
 */
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain.Missions.Result;
using AstroLords.Base.Buildings;
using AstroLords.Buildings.View;

public class SceneButtonsView : MonoBehaviour, IObserver
{
    /// <summary>
    /// Exactly one value is active at a time, and buildings is the resting state the toggles fall
    /// back to.
    /// </summary>
    private enum Panels
    {
        basic,
        caps,
        buildings,
    }

    [SerializeField] GameObject _ownBaseParent;

    [SerializeField] GameObject _inspectedBaseParent;

    [SerializeField] GameObject _oortParent;
    [SerializeField] GameObject _baseParent;
    [SerializeField] GameObject _fightParent;

    [SerializeField] GameObject _basicPanel;
    [SerializeField] GameObject _capsPanel;
    [SerializeField] GameObject _buildingsPanel;
    [SerializeField] GameObject _alertsPanel;

    [SerializeField] UIButtonTween _basicPanelTweener;
    [SerializeField] GameObject _arrowOpened;
    [SerializeField] GameObject _arrowClosed;

    Panels _activePanel;

    public void OnShopPressed()
    {
        AstroLords.Shop.ShopView2.Show();
    }

    public void OnAuctionPressed()
    {
        AuctionView.Show();
    }

    public void OnSciencePressed()
    {
        ScienceViewPopup.Show();
    }

    public void OnDiplomacyPressed()
    {
        DiplomacyPopup.Show();
    }

    public void OnMailPressed()
    {
        AstroLords.InternalMail.MailPopupView.Show();
    }

    public void OnRatingPressed()
    {
        AstroLords.UI.Rating.RatingView.Show(null);
    }

    public void OnMissionsPressed()
    {
        MissionsPopup.Show();
    }

    public void OnMarketButtonPressed()
    {
        BuildingPopup.OpenMarket();
    }

    public void OnTransportButtonPressed()
    {
        AstroLords.UI.Oort.OortUiController.OpenTransportationPopupIfPossible();
    }

    /// <summary>
    /// Construction is only offered when the player has full control of the shown base.
    /// </summary>
    public void BuildButtonClicked()
    {
        if (BaseView2.ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL)
        {
            return;
        }

        UIConstructionWindow.Show();
    }

    public void OortSettingsClicked()
    {
        OortSettingsTabView.Show();
    }

    public void OnFightButtonPressed()
    {
        BattleLobbyView.ShowFromCreateBattle();
    }

    /// <summary>
    /// With no shown base nothing changes. Otherwise the two parents are complementary: own-base
    /// controls for full control, and inspection controls for any lower access.
    /// </summary>
    void UpdateView()
    {
        if (BaseView2.ShownBase == null)
        {
            return;
        }
        _ownBaseParent.SetActive(BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
        _inspectedBaseParent.SetActive(BaseView2.ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL);
    }

    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        UpdateView();
    }

    void OnEnable()
    {
        // Without the basic panel assigned, this returns before setting panels or registering as
        // an observer.
        if (_basicPanel == null)
        {
            return;
        }
        SetPanelActive(Panels.buildings);

        if (_oortParent != null)
        {
            _oortParent.SetActive(Scene.CurrentScene == "oortCloud");
        }

        if (_baseParent != null)
        {
            _baseParent.SetActive(Scene.CurrentScene == "base");
        }

        if (_fightParent != null)
        {
            _fightParent.SetActive(Scene.CurrentScene == "fight");
        }
        BaseView2.ShownBaseChanges.AddObserver(this);
        
        // Deferred by one frame. The this != null check relies on Unity reporting a destroyed
        // component as null, so a view destroyed in the meantime is skipped.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            if (this != null)
            {
                UpdateView();
            }
        });
    }

    void OnDisable()
    {
        BaseView2.ShownBaseChanges.RemoveObserver(this);
    }

    /// <summary>
    /// Pressing the panel that is already open closes it back to buildings; the caps handler
    /// behaves the same way.
    /// </summary>
    public void OnBasicPanelPressed()
    {
        if (_activePanel != Panels.basic)
        {
            SetPanelActive(Panels.basic);
        }
        else
        {
            SetPanelActive(Panels.buildings);
        }
    }

    public void OnCapsPanelPressed()
    {
        if (_activePanel != Panels.caps)
        {
            SetPanelActive(Panels.caps);
        }
        else
        {
            SetPanelActive(Panels.buildings);
        }
    }

    /// <summary>
    /// The buildings panel appears only in the base scene, while the alerts panel follows the
    /// buildings selection in any scene. The optional tweener and arrows are null-checked, and the
    /// basic panel also gets its NGUI anchors re-fixed when opened.
    /// </summary>
    void SetPanelActive(Panels panel) 
    {
        _activePanel = panel;
        _basicPanel.SetActive(_activePanel == Panels.basic);
        _capsPanel.SetActive(_activePanel == Panels.caps);
        _buildingsPanel.SetActive(_activePanel == Panels.buildings && Scene.CurrentSceneName == "base");
        _alertsPanel.SetActive(_activePanel == Panels.buildings);

        if (_basicPanelTweener != null)
        {
            _basicPanelTweener.Play(_activePanel == Panels.basic);
        }

        if (_activePanel == Panels.basic)
        {
            AppUtils.StartFixingNGUIAnchors(_basicPanel.transform);
        }

        if (_arrowOpened != null)
        {
            _arrowOpened.SetActive(_activePanel == Panels.basic);
        }

        if (_arrowClosed != null)
        {
            _arrowClosed.SetActive(_activePanel != Panels.basic);
        }
    }
}
