/*
 * Opens a popup that lists the building types a base building can switch to, with one preview for
 * each type, and passes the chosen type to the upgrade view. Show opens the prefab and calls Init,
 * which stores the building id and fills the table. CanChangeBranch lets callers check first that
 * the building is idle and has an alternative. A click on a preview reads its branch configuration
 * and passes it, with the stored id, to UpgradeBuildingView.Show.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Assets.Scripts.Datatypes;
using UnityEngine;

namespace AstroLords.Buildings.View
{
	public class SelectBranchPopup : MonoBehaviour
	{

		private long _buildingId;
		
        [SerializeField]
        private UIBuildingPreview _buildingViewPrefab;
        
        [SerializeField]
        private UITable _buildingsTable;

		List<UIBuildingPreview> _buildingViews = new List<UIBuildingPreview>();

		public static void Show(long buildingId)
		{
			var popup = PopUpController.Instance.showPopUp("Base/Buildings/SelectBranch").GetComponent<SelectBranchPopup>();
			popup.Init(buildingId);
		}
		
		public static bool CanChangeBranch(long buildingId)
		{
			var building = BaseView2.ShownBase.GetBuildingById(buildingId);
			
			// A branch change is offered only while the building is in the NORMAL process state.
			// Any running process makes this return false.
			if (building.CurrentProcessType != ProcessType.NORMAL)
			{
				return false;
			}
			
			var configs = BuildingChooseBranchView.GetShownBuildings(building.BuildingType, building.Level, false);
			if (configs.Count == 1 && configs[0] == building.BuildingType)
			{
				// There are no other branches.
				return false;
			}
			
			return true;
		}
		
		private void Init(long buildingId)
		{
			_buildingId = buildingId;
			// The template preview is switched off before the list is sized from it.
			_buildingViewPrefab.gameObject.SetActive(false);

			var building = BaseView2.ShownBase.GetBuildingById(buildingId);

			List<EntityType> configs = BuildingChooseBranchView.GetShownBuildings(building.BuildingType, building.Level, false);
			AppUtils.AdjustViewsCount(_buildingViews, _buildingsTable.gameObject, _buildingViewPrefab,
				configs.Count);
			
			for(int i = 0; i < configs.Count; i++)
			{
		    	// Each preview describes the next level, so configs[i] is shown at Level + 1. For
		    	// example, a level 3 building lists level 4 options. This relies on
		    	// AdjustViewsCount leaving at least configs.Count views in the list.
		    	_buildingViews[i].InitializeChangeBranch(configs[i], building.Level + 1);
	        }
		
		}

		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}
		
		private void OnDisable()
		{
			// Whenever the popup is closed or deactivated, the base camera goes back to following
			// the asteroid.
			MainCameraOnBase.FollowAsteroid();
		}

		public void OnBuildingClick(GameObject sender)
		{
			// The click sender is a child of the preview object, so the preview component is read
			// from its parent.
			var viewConfig = sender.transform.parent.GetComponent<UIBuildingPreview>().BranchConfiguration;
			
			UpgradeBuildingView.Show(_buildingId, viewConfig.BuildingType);
		}
		
	}
}
