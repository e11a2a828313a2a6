/*
 * Info area of the selected building: it holds one detail panel per building branch and shows only
 * the one matching the selected building, with a scrollbar, before refreshing the visible buff
 * panels. ShowBuildingInfo remembers the shown panel in _activeInfo so Hide can deactivate it
 * later. The last instance to wake is published as Instance for other code to reach.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Base;

public class CurrentBuildingInfoContent : MonoBehaviour
{
    public static CurrentBuildingInfoContent Instance { get; private set; }

    /// <summary>
    /// Panel activated by the last ShowBuildingInfo call that matched a panel case; null until
    /// then, and not cleared when a later call matches none.
    /// </summary>
    private GameObject _activeInfo;

    #region special info panel for base structures
    [SerializeField]
    private GameObject EnergyProduction;
    [SerializeField]
    private GameObject MineCrystalProduction;
    [SerializeField]
    private GameObject Science;
    [SerializeField]
    private GameObject Academy;
    [SerializeField]
    private GameObject MDIWeaponryProduction;
    [SerializeField]
    private GameObject StarbaseSupportInfo;
    [SerializeField]
    private GameObject NanoProduction;
    [SerializeField]
    private GameObject ArmoryInfo;
    [SerializeField]
    private GameObject MinibotsWarehouseInfo;
    [SerializeField]
    private GameObject _scrollbar;

    [SerializeField]
    List<FilteredBuffsPanel> _buffsPanels;

    public List<UILabel> BuffsValuesLabels;
    public List<UISprite> BuffsIcons;
    #endregion

    void Awake()
    {
        Instance = this;
    }

	void Start () 
    {
	}
	
	void Update () 
    {
	}

    /// <summary>
    /// Does nothing before any panel has been shown.
    /// </summary>
    public void Hide()
    {
        if (_activeInfo == null)
        {
            return;
        }

        _activeInfo.SetActive(false);
    }

    public void ShowBuildingInfo(EntityType buildingType)
    {
        // Types are reduced to their branch root first, so every variant of a branch shares the
        // same panel.
        buildingType = BaseLogic.BuildingConfig.GetBranchRoot(buildingType);

        // Every panel field must be assigned, since all are used without null checks; resetting
        // them all, plus the buff icons, labels and scrollbar, leaves at most one panel visible
        // after the switch.
        EnergyProduction.SetActive(false);
        MineCrystalProduction.SetActive(false);
        Science.SetActive(false);
        Academy.SetActive(false);
        MDIWeaponryProduction.SetActive(false);
        StarbaseSupportInfo.SetActive(false);
        NanoProduction.SetActive(false);
        ArmoryInfo.SetActive(false);
		MinibotsWarehouseInfo.SetActive(false);

        BuffsIcons.ForEach(x => x.gameObject.SetActive(false));
        BuffsValuesLabels.ForEach(x => x.gameObject.SetActive(false));

        _scrollbar.SetActive(false);

		// Example: a building whose branch root is Mine activates MineCrystalProduction and the
		// scrollbar; MainBuilding shows the scrollbar with no panel, and any type without a case
		// leaves everything hidden.
		switch (buildingType)
        {
            case EntityType.PowerPlant:
                ShowPowerPlantInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.Warehouse:
                ShowArmoryInfo();
                _scrollbar.SetActive(true);
                break;
			case EntityType.MinibotsWarehouse:
				ShowMinibotsWarehouseInfo();
				_scrollbar.SetActive(true);
				break;
			case EntityType.Mine:
                ShowMineInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.Academy:
                ShowAcademyInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.WeaponProductionSupport:
                ShowMDIInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.Laboratory:
                ShowScienceInfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.StarbaseSupport:
                ShowOplotnfo();
                _scrollbar.SetActive(true);
                break;
            case EntityType.MainBuilding:
                _scrollbar.SetActive(true);
                break;
            default:
                break;
        }

        // Runs after the panels are toggled so activeInHierarchy reflects the new selection.
        UpdateView();
    }

    void ShowPowerPlantInfo()
    {
        EnergyProduction.SetActive(true);
        _activeInfo = EnergyProduction;
    }

    void ShowArmoryInfo()
    {
        ArmoryInfo.SetActive(true);
        _activeInfo = ArmoryInfo;
    }

    void ShowMinibotsWarehouseInfo()
    {
        MinibotsWarehouseInfo.SetActive(true);
        _activeInfo = MinibotsWarehouseInfo;
    }

	void ShowMineInfo()
    {
        MineCrystalProduction.SetActive(true);
        _activeInfo = MineCrystalProduction;
    }

    void ShowScienceInfo()
    {
        Science.SetActive(true);
        _activeInfo = Science;
    }

    void ShowAcademyInfo()
    {
        Academy.SetActive(true);
        _activeInfo = Academy;
    }

    void ShowMDIInfo()
    {
        MDIWeaponryProduction.SetActive(true);
        _activeInfo = MDIWeaponryProduction;
    }

    void ShowOplotnfo()
    {
        StarbaseSupportInfo.SetActive(true);
        _activeInfo = StarbaseSupportInfo;
    }

    void ShowNanoProduction()
    {
        NanoProduction.SetActive(true);
        _activeInfo = NanoProduction;
    }

    /// <summary>
    /// Only buff panels active in the hierarchy are refreshed; those under a hidden parent keep
    /// their old values until a later call while visible.
    /// </summary>
    public void UpdateView()
    {
        foreach (FilteredBuffsPanel panel in _buffsPanels)
        {
            if (panel.gameObject.activeInHierarchy)
            {
                panel.UpdateView();
            }
        }
    }
}
