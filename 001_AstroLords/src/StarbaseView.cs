/*
 * The battle look of a starbase: Init puts a cannon model into each weapon slot (WeaponParents,
 * by slot index) that holds a weapon. GetColliders lists the circles the starbase's hull is made
 * of, relative to the starbase, for the server's collision setup.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

/// <summary>
/// Init first destroys the cannons left by the previous call, then places new ones, so calling it
/// again replaces them instead of stacking. A weapon is skipped when its slot index falls outside
/// WeaponParents, when that parent is null, or when no view could be created. The collider circles
/// are set up in the editor, and Serialize turns each into integer x, y and radius.
/// </summary>
public class StarbaseView : MonoBehaviour
{
    [Serializable]
    public class ColliderCircle
    {
        public Transform Center;
        public float Radius;

        public CommandData Serialize()
        {
            CommandData data = new CommandData();
            // Without a Center the circle sits at the starbase's origin. Values are rounded, e.g.
            // (12.6, -3.4) with radius 7.4 gives x 13, y -3, radius 7.
            Vector3 position = Center != null ? Center.localPosition : Vector3.zero;
            data.SetInt("x", Mathf.RoundToInt(position.x));
            data.SetInt("y", Mathf.RoundToInt(position.y));
            data.SetInt("radius", Mathf.RoundToInt(Radius));
            return data;
        }
    }

    public List<Transform> WeaponParents = new List<Transform>();

    [SerializeField]
    private List<ColliderCircle> _colliders = new List<ColliderCircle>();

    private readonly List<StarbaseWeaponView> _weaponViews = new List<StarbaseWeaponView>();

    public List<ColliderCircle> GetColliders()
    {
        // This returns the serialized list itself, so changes made by a caller change the
        // starbase's colliders.
        return _colliders;
    }

    public void Init(List<Weapon> weapons)
    {
        foreach (StarbaseWeaponView view in _weaponViews)
        {
            if (view != null)
            {
                Destroy(view.gameObject);
            }
        }
        _weaponViews.Clear();

        // The old cannons are already gone at this point, so a null list or a missing resource
        // container leaves the starbase without cannons.
        if (weapons == null || BattleResourceContainer.Instance == null)
        {
            return;
        }

        StarbaseBase starbase = GetComponent<StarbaseBase>();
        // Without a StarbaseBase component the starbase counts as not alien.
        bool isAlien = starbase != null && starbase.IsAlien;
        foreach (Weapon weapon in weapons)
        {
            int slot = weapon.SlotIndex;
            if (slot < 0 || slot >= WeaponParents.Count || WeaponParents[slot] == null)
            {
                continue;
            }
            StarbaseWeaponView view = BattleResourceContainer.Instance.CreateStarbaseWeapon(slot, isAlien);
            if (view == null)
            {
                continue;
            }
            // Resetting the local transform puts the cannon exactly on the slot's anchor, with its
            // rotation and scale.
            view.transform.parent = WeaponParents[slot];
            view.transform.localPosition = Vector3.zero;
            view.transform.localRotation = Quaternion.identity;
            view.transform.localScale = Vector3.one;
            _weaponViews.Add(view);
        }
    }
}
