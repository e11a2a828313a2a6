/*
 * Internal UI controller that reacts to the current player's mission events (pirate raid created,
 * pirate raid arrived, espionage arrived) by showing popups. Init stores the instance, and
 * SubscribeEvents and UnsubscribeEvents use it, so they need Init to have run first. Each handler
 * returns early unless controller.isAccessOnReceiveNotifications is true. Espionage results wait
 * for the next diplomacy response, and every arrival popup waits until no battle is running and
 * popups are ready.
 */
using UnityEngine;
using AstroLords.Player;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Services;

public class PirateRaidController: AstroLords.UI.BaseUIInternalController
{
	#region fields

	private EspionageMissionInfo _espionageArrivedInfoToShow;
	
	#endregion

	#region constructor
	
	public static PirateRaidController Instance { get; private set; }
	
	#endregion

	#region methods

	public override void Init()
	{
		base.Init();
		
		Instance = this;
	}

	/// <summary>
	/// Needs Instance and PlayerModel.CurrPlayer set; unsubscribing is skipped when there is no
	/// current player.
	/// </summary>
	public static void SubscribeEvents()
	{
		PlayerModel.CurrPlayer.Missions.OnCreatePirateRaid += Instance.onCreatePirateRaid;
		PlayerModel.CurrPlayer.Missions.OnEspionageArrived += Instance.onEspionageMissionArrived;
	    PlayerModel.CurrPlayer.Missions.OnPirateRaidArrived += Instance.onPirateRaidArrived;
	}

	public static void UnsubscribeEvents()
	{
	    if (PlayerModel.CurrPlayer == null)
	        return;

        PlayerModel.CurrPlayer.Missions.OnCreatePirateRaid -= Instance.onCreatePirateRaid;
		PlayerModel.CurrPlayer.Missions.OnEspionageArrived -= Instance.onEspionageMissionArrived;
	    PlayerModel.CurrPlayer.Missions.OnPirateRaidArrived -= Instance.onPirateRaidArrived;
	}
	
	protected override void registerNotifications()
	{
		base.registerNotifications();
	}
	
	protected override void unregisterNotifications()
	{
		base.unregisterNotifications();
	}

	/// <summary>
	/// Only the latest arrival is kept; the popup appears on the next diplomacy response.
	/// </summary>
	private void onEspionageMissionArrived(EspionageMissionInfo espionageArrivedInfo)
	{
		if (!controller.isAccessOnReceiveNotifications)
            return;

	    _espionageArrivedInfoToShow = espionageArrivedInfo;

        DiplomacyService.OnGetDiplomacyResponse += ShowArrivedEspionagePopup;
	}

    private void ShowArrivedEspionagePopup()
    {
        // Removing itself first limits this to a single diplomacy response.
        DiplomacyService.OnGetDiplomacyResponse -= ShowArrivedEspionagePopup;
        
        ShowSpiesArrivedPopup(_espionageArrivedInfoToShow);
    }

    private void onCreatePirateRaid(PirateMissionInfo mission)
    {
        if (!controller.isAccessOnReceiveNotifications)
            return;

        // On mobile UI, raid creation shows no popup.
        if (AppGlobalVariables.MobileUI)
            return;
        
        PopUpController.Instance.showPopUpWithData("Missions/PirateRaid/send_spy_popupInProgess", mission);
    }

    private void onPirateRaidArrived(PirateMissionInfo mission)
    {
        if (!controller.isAccessOnReceiveNotifications)
            return;
        
        // A PirateMissionInfo is passed where an EspionageMissionInfo is expected, so it derives
        // from that type and uses the same results popup.
        ShowSpiesArrivedPopup(mission);
    }
    
    private static void ShowSpiesArrivedPopup(EspionageMissionInfo mission)
    {
        // Waits for battle to end, then for popups to be initialized, before choosing the desktop
        // popup or MissionsPopup on mobile.
        GameController.Instance.WaitForNotBattleAndCall(() => {
            GameController.Instance.WaitForPopupsInitedAndCall(() => {
                if (!AppGlobalVariables.MobileUI)
                    PopUpController.Instance.showPopUpWithData("Missions/Espionage/EspionageResultsPopup", mission);
                else
                    MissionsPopup.Show(mission);
            });
        });
    }

    #endregion
}
