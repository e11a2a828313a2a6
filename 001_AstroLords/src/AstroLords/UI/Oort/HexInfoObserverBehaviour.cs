/*
 * Drives the hex info panel of the Oort cloud view from RadarSectorInfo data. When the data
 * changes, DataHasChanged toggles the starbase info, auto-exploration, content and asteroid-detail
 * objects. It then marks which item in the hex is selected, numbers the items and passes the data
 * on to listeners. OnOortDistanceStateChanged runs at the end of each change and can also be
 * called on its own; it reapplies visibility based on whether the camera is in the Inspection
 * distance state. The next and previous handlers forward straight to OortView2.Instance.
 */
using System;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Tutorial;
using AstroLords.UI;
using AstroLords.UI.Oort;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Buffs;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain;

namespace AstroLords.UI.Oort
{
public class HexInfoObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<RadarSectorInfo>
{
	[SerializeField]
	private GameObject _content;

	[SerializeField]
	private GameObject[] _disabledZoomedObjects;

	[SerializeField]
	private GameObject[] _enabledZoomedObjects;

	[SerializeField]
	private GameObject _autoExplorationContent;

	[SerializeField]
	private BaseObserverBehaviour _obsAsteroidDetails;
	[SerializeField]
    private GameObject _sectorItemsPanel;
	[SerializeField]
	private bool _isShowedRadar;

	[SerializeField]
	private GameObject _starbaseInfoParent;

	private UIDraggablePanel _draggablePanel;
	[SerializeField]
	private GameObject _leftRightButtonsParent;

	public override void OnEnable()
	{
		base.OnEnable();
		
		// The draggable panel is looked up again on every enable, among the children of
		// _sectorItemsPanel. It may be null, so DataHasChanged checks it before resetting.
		_draggablePanel = _sectorItemsPanel.GetComponentInChildren<UIDraggablePanel>();
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void DataHasChanged(string key, RadarSectorInfo data)
	{
		base.DataHasChanged(key, data);
		// Everything below needs OortView2.Instance. With no view, the base class still receives
		// the data, but no object is toggled.
		if(OortView2.Instance == null)return;
		_starbaseInfoParent.SetActive(data!=null && data.selectedItem!=null && data.selectedItem.ShouldShowStarbaseInfo);
		

		// A null sector counts as radar shown. An id of -1 or lower marks a sector without radar
		// info, and further down it also hides _content.
		_isShowedRadar = data == null || data.id > -1; 

		_sectorItemsPanel.SetActive(data != null);
		// Auto-exploration content appears only while radar is shown and the selected asteroid
		// belongs to the player.
		GameObjectUtils.setActive(_autoExplorationContent, _isShowedRadar &&
		                                                   OortView2.Instance.SelectedAsteroid != null &&
		                                                   OortView2.Instance.SelectedAsteroid.IsOwnAsteroid);


		if (data == null)
		{
			        GameObjectUtils.setActive(_content, false);
			return;
		}

		
		
		{
			GameObjectUtils.setActive(_content, data.id > -1);
		}

		// Asteroid details are shown only for alien asteroids or sectors with a base.
		// OnOortDistanceStateChanged below hides them again outside Inspection.
		GameObjectUtils.setActive(_obsAsteroidDetails.gameObject, data.selectedItem is AlienAsteroidInfo || data.selectedItem is SectorWithBaseEntity);
		if (_obsAsteroidDetails.gameObject.activeInHierarchy)
		{
			_obsAsteroidDetails.DataChanged(key, data);
		}
		OnOortDistanceStateChanged();


		int i = 0;
		// Each item's ind is its position in data.items, or -1 for every item when data.index is
		// -1. Example: three items with index 0 get 0, 1 and 2.
		foreach (var _entity in data.items)
		{
			_entity.isSelected = _entity.Equals(data.selectedItem);
			_entity.ind = data.index != -1 ? i : -1;
			i++;
		}

		string hexSubPopUpName = OortUtils.hexSubPopUpByItem(data.selectedItem);

		hexSubPopUpName = data.selectedItem != null &&
		                  data.selectedItem.type == OortEntityType.USER_ASTEROID &&
		                  ScienceService.instance.isOwnNube
			                  ? string.Empty
			                  : hexSubPopUpName;

		SetValueToListener(data, gameObject);

        // The scroll position is reset only when the base class reports that the data actually
        // changed.
        if (IsDataChanged && _draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }

	}

    public void OnOortDistanceStateChanged()
    {
        if (GetData == null)
            return;
        // Outside Inspection, the disabled-zoom objects show while the enabled-zoom objects and
        // arrows hide. In Inspection, the enabled-zoom objects and arrows show only when the hex
        // holds more than one item.
        var inInspectionState = OortView2.Instance.CameraState == OortCameraController.DistanceState.Inspection;
        foreach (var i in _disabledZoomedObjects)
        {
            GameObjectUtils.setActive(i, !inInspectionState);
        }
        foreach (var i in _enabledZoomedObjects)
        {
            GameObjectUtils.setActive(i, inInspectionState && GetData.items.Count > 1);
        }

        if (GetData.selectedItem is AlienAsteroidInfo || GetData.selectedItem is SectorWithBaseEntity)
        {
           GameObjectUtils.setActive(_obsAsteroidDetails.gameObject, inInspectionState);
        }

        var mdzoom = inInspectionState ? "ZOOM_OUT" : "ZOOM_IN";

        _leftRightButtonsParent.SetActive(inInspectionState && GetData.items.Count > 1);
    }

    public void OnNextItemInHexSelected()
    {
		AstroLords.OortCloud.OortView2.Instance.OnNextItemInHexSelected();
    }

    public void OnPrevItemInHexSelected()
    {
		AstroLords.OortCloud.OortView2.Instance.OnPrevItemInHexSelected();
    }
}
}
