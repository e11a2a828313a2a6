using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Domain.ShipHealth;
using AstroLords.Infrastructure.Image;
using AstroLords.Location;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Telemetry;
using AstroLords.UI.Hangar.GUI;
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
