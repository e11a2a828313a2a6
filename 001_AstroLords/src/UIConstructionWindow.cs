using System.Collections.Generic;
using AstroLords.Buildings.View;
using Assets.Scripts.Clean.Configuration;
using BaseLogic;
using UnityEngine;

/// <summary>
/// The window listing what can be built on the shown base: one item per building type that is
/// not a branch of another (nor the main building or the starbase); a click on an item opens the
/// building popup for that type, whose build button places it.
/// </summary>
public class UIConstructionWindow : MonoBehaviour
{
    private const string PopUpName = "Base/Buildings/ConstructionWindow";

    [SerializeField] private UIGrid _grid;
    [SerializeField] private UIBuildingPreview _itemPrefab;

    private readonly List<UIBuildingPreview> _items = new List<UIBuildingPreview>();
    private readonly List<EntityType> _types = new List<EntityType>();

    public static void Show()
    {
        PopUpController.Instance.showPopUp(PopUpName);
    }

    private void OnEnable()
    {
        _types.Clear();
        foreach (BuildingConfig config in BasesConfig.Instance.BuildingConfigs)
        {
            if (config.BranchRoot == config.BuildingType && config.BuildingType != EntityType.MainBuilding
                && config.BuildingType != EntityType.Starbase && !_types.Contains(config.BuildingType))
            {
                _types.Add(config.BuildingType);
            }
        }
        _itemPrefab.gameObject.SetActive(false);
        AppUtils.AdjustViewsCount(_items, _grid.gameObject, _itemPrefab, _types.Count, true);
        for (int i = 0; i < _types.Count; i++)
        {
            _items[i].name = Entity.EntityTypeToName(_types[i]);
            _items[i].InitializeChangeBranch(_types[i], 1);
            UIEventListener.Get(_items[i].gameObject).onClick = OnBuildingClick;
        }
        _grid.repositionNow = true;
    }

    private void OnBuildingClick(GameObject sender)
    {
        int index = _items.FindIndex(item => item.gameObject == sender);
        if (index < 0)
        {
            return;
        }
        PopUpController.Instance.closePopup();
        UpgradeBuildingView.Show(_types[index]);
    }
}
