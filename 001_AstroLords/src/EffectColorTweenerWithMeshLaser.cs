/*
 * After the base colour and mesh swap, puts the fourth entry of _materialsWithShifts on the
 * renderer, so the list needs four items.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

public class EffectColorTweenerWithMeshLaser : EffectColorTweenerWithMesh
{
    [SerializeField] private List<Material> _materialsWithShifts;

    public override void SetColor(WeaponSector weaponSector)
    {
        base.SetColor(weaponSector);
        renderer.material = _materialsWithShifts[3];
    }
}
