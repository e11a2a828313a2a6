/*
 * Obsolete component that only asks its assigned StarbaseObserver to check the starbase model,
 * once, on Awake.
 */
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.Base.Logic;
using UnityEngine;

[System.Obsolete]
public class MeliorsStarbaseView : MonoBehaviour
{
    [SerializeField]
    private StarbaseObserver _starbaseObserver;
    private void Awake()
    {
        _starbaseObserver.CheckStarbaseModel();
    }
}
