/*
 * Colours the effect like its base and also swaps the shell mesh for one chosen per weapon sector.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

public class EffectColorTweenerWithMesh : EffectColorTweener
{
    [SerializeField] private List<Mesh> _meshesForWeaponSectors;
    [SerializeField] private MeshFilter _shellMeshFilter;

    public override void SetColor(WeaponSector weaponSector)
    {
        base.SetColor(weaponSector);
        if (_meshesForWeaponSectors == null || _meshesForWeaponSectors.Count == 0)
        {
            return;
        }
        // The list is indexed by the enum's integer value, so its order must match the enum.
        var index = (int) weaponSector;
        _shellMeshFilter.mesh = _meshesForWeaponSectors[index];
    }
}
