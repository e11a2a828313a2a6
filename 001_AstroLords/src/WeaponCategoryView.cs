/*
 * Tells the hangar controller to refresh shells when a weapon tween finishes.
 */
using AstroLords.UI.Hangar;
using UnityEngine;

public class WeaponCategoryView : MonoBehaviour
{
	public void OnWeaponTweenFinished()
	{
		HangarUiController.Instance.UpdateShells();
	}
}
