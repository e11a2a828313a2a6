/*
 * The base's client side: renaming an asteroid, the events of the base (a building clicked, a
 * conveyor started) and the objects kept across scene loads. An object kept with
 * DontDestroyOnLoad(go, true) belongs to the logged-in player and is destroyed by
 * DestroyAllDontDestroyOnLoadObjects on logout; with false it lives as long as the application.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Clean.Configuration;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class BaseClient : MonoBehaviour
{
    private static readonly List<GameObject> _destroyedOnLogout = new List<GameObject>();

    public static event Action<long> OnBuildingClicked;
    public static event Action OnStartConveyourSound;

    public static BaseClient Instance
    {
        get { return AppFacade.getMonoSingleton<BaseClient>(); }
    }

    /// <summary>
    /// A building of the shown base clicked: tells the listeners (the tutorial) and opens its popup.
    /// </summary>
    public static void BuildingClicked(long buildingId)
    {
        if (OnBuildingClicked != null)
        {
            OnBuildingClicked(buildingId);
        }
        BuildingPopup.Show(buildingId);
    }

    public static void DontDestroyOnLoad(GameObject go, bool destroyOnLogout)
    {
        DontDestroyOnLoad(go);
        if (destroyOnLogout && !_destroyedOnLogout.Contains(go))
        {
            _destroyedOnLogout.Add(go);
        }
    }

    public static void DestroyAllDontDestroyOnLoadObjects()
    {
        foreach (GameObject go in _destroyedOnLogout)
        {
            if (null != go)
            {
                Destroy(go);
            }
        }
        _destroyedOnLogout.Clear();
    }

    /// <summary>
    /// The price of renaming an asteroid, lower once the sciences that the name config requires
    /// are studied.
    /// </summary>
    public static EntityContainer GetChangeAsteroidNamePrice()
    {
        ChangeNamePriceConfig config = ConfigUserName.Instance.ChangeNameConfig;
        return ScienceService.AreSciencesStudied(config.ScienceRequirements) ? config.PriceWithScience : config.PriceWithoutScience;
    }

    /// <summary>
    /// Renames the asteroid of the base; on success the price is taken from the player and the
    /// base gets the new name. onResponse tells whether it was renamed.
    /// </summary>
    public void SendChangeAsteroidName(string name, long baseId, Action<bool> onResponse)
    {
        EntityContainer price = GetChangeAsteroidNamePrice();

        CommandData data = new CommandData(ServerCommand.ChangeAsteroidName);
        data.SetLong("baseId", baseId);
        data.SetString("name", name);
        NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData)
        {
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                if (null != onResponse)
                {
                    onResponse(false);
                }
                return;
            }

            PlayerModel player = PlayerModel.CurrPlayer;
            price.SubtractFromPlayer(baseId, player.Id, false);
            IReadonlyBaseModel baseModel = player.GetBaseModel(baseId);
            if (null != baseModel)
            {
                baseModel.ChangeName(name);
            }
            if (null != onResponse)
            {
                onResponse(true);
            }
        });
    }
}
