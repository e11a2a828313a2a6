/*
 * Turns a branch button's selection highlight on or off. Init ends in the state given by the
 * selected flag, and both methods do nothing when no highlight object is assigned.
 */
using UnityEngine;

namespace AstroLords.Buildings.View
{
	public class BuildingBranchButton : MonoBehaviour
	{
		[SerializeField]
		private GameObject _selection;
		
		public void Init(EntityType buildingType, EntityType branchType, bool selected)
		{
			if(_selection != null)
			{
				_selection.SetActive(buildingType == branchType);
			}
			
			SetSelected(selected);
		}
		
		public void SetSelected(bool selected)
		{
			if(_selection != null)
			{
				_selection.SetActive(selected);
			}
		}
	}
}
