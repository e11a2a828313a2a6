using System;
using System.Collections.Generic;

using AstroLords.Base.Buildings.Starbase;

using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;

using UnityEngine;

/// <summary>
/// Show weapons in base.
/// </summary>
/// <history>
/// created 26.05.2014
/// </history>
public class StarbaseWeaponsView : MonoBehaviour
{
	[SerializeField]
	private List<Transform> _weaponParents;

	public List<Transform> WeaponParents { get { return _weaponParents; } }

	public void Show(IEnumerable<IReadonlyStarbaseCannonModel> weaponModels, int weaponsCount, bool small, bool isAlien)
	{
		SetupWeapons(_weaponParents, weaponModels, weaponsCount, small, isAlien);
	}

	public static void SetupWeapons(List<Transform> weaponParents, IEnumerable<IReadonlyStarbaseCannonModel> weaponModels, int weaponsCount, bool small, bool isAlien)
	{
		// show normal and broken weapons
		int i = 0;
		foreach(IReadonlyStarbaseCannonModel weaponModel in weaponModels)
		{
			// show only cannons that satisfies cannon count
			if (i >= weaponsCount)
				break;

			StarbaseWeaponView weap;
			if (!weaponModel.broken)
			{
				weap = CommonResourceContainer.CreateStarbaseWeapon(i, small, isAlien);
			}
			else
			{
				weap = CommonResourceContainer.CreateStarbaseDestroyedWeaponGameObject();
			}

            // HACK Remove CannonActivity script that may be instantiated in weapon prefab.
            // CannonActivity is needed only in warship odels.
			CannonActivity cannonAct = weap.GetComponentInChildren<CannonActivity>();
			UnityEngine.Object.Destroy(cannonAct);

			if (weaponParents.Count > i)
			{
				weap.transform.parent = weaponParents[i];
			}

			weap.transform.localScale = Vector3.one;
			weap.transform.localPosition = Vector3.zero;
			weap.transform.localRotation = Quaternion.identity;

            i++;
		}
	}
}
