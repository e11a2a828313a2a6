/*
 * Runs the diplomacy screen and the static entry points that open espionage, counter-espionage and
 * union popups. On config load and on each refresh, the diplomacy model is filled from
 * DiplomacyService, BasesService and the current player's mission statistics. Handlers registered
 * in registerNotifications on the player's missions, DiplomacyService and BuffsController re-run
 * that refresh or the limit updates, and unRegisterNotifications detaches them from the same
 * missions object. Button handlers turn user actions into popups or service calls, such as
 * offering, breaking or inspecting unions and sending attacks or spies.
 */
using System;
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Configs;
using AstroLords.Commands;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Services;
using AstroLords.UI.Diplomacy;
using AstroLords.UI.Diplomacy.Domain;
using Assets.Scripts;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Profile;
using AstroLords.Buffs;

public class DiplomacyController : BaseTypeSceneController<DiplomacyModel, DiplomacyView>
{
	/// <summary>
	/// Keeps the missions object subscribed to, so unsubscribing reaches the same instance even if
	/// the current player's missions change meanwhile.
	/// </summary>
	private MissionsModel _observedMissions;

	
	[SerializeField] private GameObject _diplomacyUnderDevelopment;
	
	
	/// <summary>
	/// Opens the counter-espionage popup only when some of your bases show activity from this user;
	/// otherwise it shows an alert.
	/// </summary>
	public static void showCounterEspionageByUserName(string userName)
	{
		List<ExtendedBaseInfo> bases = BaseService<DiplomacyService>.instance.getBasesWithActivityByUserName(userName);
		if (bases.Count > 0)
		{
			var storages = BaseService<DiplomacyService>.instance.getStoragesWithActivityByUserName(userName);
		    PopUpController.Instance.showPopUpWithData("Diplomacy/Espionage/contr_espionage_pop_up", new CounterEspionagePopUpData(userName, bases, storages));
		}
		else
		{
            PopUpController.Instance.showAlertWithMessageKey("ALERT_NO_AGRESSIONS");
		}
	}
	
	/// <summary>
	/// The path depends on the relation. With no relation, an aggression or neutrality, it opens
	/// the send-spies window or shows an alert. A union loads the ally's profile asynchronously and
	/// opens the ally scan popup from the response. A war opens the espionage popup.
	/// </summary>
	public static void showEspionageByUserName(string userName, PlayerType playerType, bool showSendSpiesPopUp, WarBaseInfo currentBase)
	{
		var relation = BaseService<DiplomacyService>.instance.getRelation(userName, playerType);
		if((relation == null) || (relation is AgressionInfo) || (relation.relationship == DiplomacyRelationship.NEUTRAL))
		{
			if (showSendSpiesPopUp)
                PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window", new SendSpiesPopUpData(MissionType.ESPIONAGE, BaseService<BasesService>.instance.ExtendedBases, userName, null, null, playerType));
			else
                PopUpController.Instance.showAlertWithMessageKey("PROFILE_ALERTS_SEND_SPIES");
			return;
		}

		// For unions the popup opens later, from OnInspectOtherUserResponse, or an alert is shown
		// from OnInspectOtherUserFail.
		if(relation.relationship == DiplomacyRelationship.UNION)
		{
			AppService.ProfileService.ProfileOtherUserInspectWithErrors(relation.getUserName)
			.AddResponder<ProfileOtherUserInspectResponse>(OnInspectOtherUserResponse, OnInspectOtherUserFail);
			return;
		}

		// The check returns true when the enemy has too few bases, and the method then stops.
		if(EspionagePopUpBehaviour.assertNotEnoughEnemyBases(relation.bases))
			return;
			
		if(!(relation is WarInfo))
		{
            Debug.LogWarning("Not found war with relation " + userName + " " + relation);
			return;
		}

		// If no usable base was passed, the first war base holding spies is chosen. If none has
		// spies, currentBase stays as passed, possibly null.
		if(currentBase == null || currentBase.spies == 0)
		{
			foreach(var currWarBase in (relation as WarInfo).warBases)
			{
				if(currWarBase.spies > 0)
				{
					currentBase = currWarBase;
					break;
				}
			}
		}
		PopUpController.Instance.showPopUpWithData("Diplomacy/Espionage/espionage_pop_up", new EspionagePopUpData(relation.getUserName, (relation as WarInfo).warBases, BaseService<BasesService>.instance.ExtendedBases, relation.playerType, currentBase));
	}

	/// <summary>
	/// A known diplomacy relation goes through the full espionage flow with the send-spies window
	/// enabled. Without one, the send-spies window opens aimed only at this alien's base.
	/// </summary>
	public static void showEspionageByAlien(AlienAsteroidInfo info)
	{
		if(BaseService<DiplomacyService>.instance.getDiplomacyRelation(info.baseInfo.relationship.getUserName, info.baseInfo.relationship.playerType) != null)
		{
			showEspionageByUserName(info.baseInfo.relationship.getUserName, info.baseInfo.relationship.playerType, true, null);
		}
		else
		{
			List<BaseInfo> bases = new List<BaseInfo>();
			bases.Add(info.baseInfo);
			PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window", new SendSpiesPopUpData(MissionType.ESPIONAGE, BaseService<BasesService>.instance.ExtendedBases, info.baseInfo.relationship.getUserName, bases, null, info.baseInfo.relationship.playerType));
		}
	}

	/// <summary>
	/// Only an inner exception with the message WAR_SLOTS_OVERLIMIT is handled: it shows the
	/// purchase offer for more espionage slots and returns true. Any other error returns false and
	/// is left to the caller.
	/// </summary>
	public static bool handleWarSlotOverlimitException(ServiceException exception)
	{
		if(!exception.InnerException.Message.Equals("WAR_SLOTS_OVERLIMIT"))
			return false;

		PremiumServicesView.ShowBuyServiceProposition(string.Empty, PremiumServicesConfig.IncreaseEspionageSlotsLimit);
		return true;
	}
		
	private static void OnInspectOtherUserResponse(ProfileOtherUserInspectResponse response)
	{
		if(EspionagePopUpBehaviour.assertNotEnoughEnemyBases(response.getCommand.unionBases))
			return;
			
		PopUpController.Instance.showPopUpWithData("Diplomacy/Unions/Ally_scan_pop_up ", new InspectUnionBasePopUpData(response.getCommand.interactingUserName, response.getCommand.unionBases));
	}

	private static void OnInspectOtherUserFail(ServiceException exception)
	{
        PopUpController.Instance.showAlertWithMessageKey("PROFILE_ALERTS_SEND_SPIES");
	}

	protected override void Init()
	{
		base.Init();
	}
    
	public override void OnDisable()
	{
		base.OnDisable();
	}

	/// <summary>
	/// The config is set before the limits are refreshed, because warSlotsLimit reads its base
	/// value from config.
	/// </summary>
	protected override void OnConfigLoad()
	{
		base.OnConfigLoad();
		_model.config = ConfigController.Instance.getConfig<DiplomacyConfig>();
		OnBuffsUpdated();
	}

	/// <summary>
	/// Asks the service to update diplomacy statistics, then copies the current diplomacy state and
	/// mission statistics into the model.
	/// </summary>
	public override void mainRequest()
	{
		BaseService<DiplomacyService>.instance.updateDiplomacyStatistics();
		OnDiplomacyChange();
        onMissionsChange(null);
	}

	/// <summary>
	/// The espionage arrival, incoming espionage result and evacuation events each trigger a full
	/// mainRequest. A general mission change only refreshes statistics.
	/// </summary>
	protected override void registerNotifications()
	{
		base.registerNotifications();
		_observedMissions = PlayerModel.CurrPlayer.Missions;
		_observedMissions.OnMissionsChange += onMissionsChange;
        _observedMissions.OnIncomingEspionageMissionResult += OnIncomingEspionageMissionResult;
        _observedMissions.OnEspionageArrived += OnEspionageArrived;
        _observedMissions.OnCreateEvacuation += OnCreateEvacuation;
		DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;

        BuffsController.OnBuffsUpdated += OnBuffsUpdated;
    }

    protected override void unRegisterNotifications()
	{
		base.unRegisterNotifications();
		_observedMissions.OnMissionsChange -= onMissionsChange;
        _observedMissions.OnIncomingEspionageMissionResult -= OnIncomingEspionageMissionResult;
        _observedMissions.OnEspionageArrived -= OnEspionageArrived;
        _observedMissions.OnCreateEvacuation -= OnCreateEvacuation;
		_observedMissions = null;
		DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;

        BuffsController.OnBuffsUpdated -= OnBuffsUpdated;
    }

    void OnEspionageArrived(EspionageMissionInfo espionageMissionInfo)
    {
        mainRequest();
    }

    void onMissionsChange(MissionInfo mission)
	{
		_model.statistics = PlayerModel.CurrPlayer.Missions.getStatistics;
	}

    void OnIncomingEspionageMissionResult(IncomingEspionageResultInfo result)
    {
        mainRequest();
    }

    void OnCreateEvacuation(EvacuationSpiesMissionInfo mission)
    {
        mainRequest();
    }
    
	/// <summary>
	/// Copies each diplomacy list into the model and copies the bases into a new list. The
	/// WarsCount notice is raised by hand because that value is computed from wars and in-progress
	/// espionage missions and has no backing field.
	/// </summary>
	void OnDiplomacyChange()
	{
		_model.spies = BaseService<DiplomacyService>.instance.spies;
        _model.agressions = BaseService<DiplomacyService>.instance.agressions;
        _model.wars = BaseService<DiplomacyService>.instance.wars;
        _model.unions = BaseService<DiplomacyService>.instance.unions;
        _model.unionOffers = BaseService<DiplomacyService>.instance.unionOffers;
        _model.bases = new List<ExtendedBaseInfo>(BaseService<BasesService>.instance.Bases.Values);
        _model.conflicts = BaseService<DiplomacyService>.instance.conflicts;
        onMissionsChange(null);

        Binding.dataModelChanged(_model, "WarsCount");
	}

	/// <summary>
	/// Each limit is read, which recomputes it from config, buffs or the service, and then written
	/// back through its Bindable setter. The model's own setters discard the value.
	/// </summary>
	void OnBuffsUpdated()
	{
		_model.warSlotsLimit = _model.warSlotsLimit;
		_model.raidSlotsLimit = _model.raidSlotsLimit;
		_model.espionageSlotsLimit = _model.espionageSlotsLimit;
		_model.unionNumLimit = _model.unionNumLimit;
	}

	public void OnAttackBtn(DiplomacyRelationInfo info)
	{
		SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(info.getUserName, info.playerType));
	}
	
	/// <summary>
	/// Alien players cannot form unions, so the offer is refused with an alert before any request
	/// is sent.
	/// </summary>
	public void OnUnionOfferBtn(DiplomacyRelationInfo relation)
	{
		if(relation.playerType == PlayerType.ALIEN)
		{
            PopUpController.Instance.showAlertWithMessageKey("CANT_FORM_UNION");
			return;
		}
		BaseService<DiplomacyService>.instance.UnionCreateOfferWithErrors(relation.getUserName);
	}
	
	public void OnCounterEspionageClick(string userName)
	{
		showCounterEspionageByUserName(userName);
	}
	
	public void OnCreatePirateRaidClick(GameObject sender)
	{
        PopUpController.Instance.showPopUpWithData("Missions/PirateRaid/send_spy_popup", new SendSpiesPopUpData(MissionType.PIRATE_RAID, null, null, null, null, PlayerType.USER));
	}
	
	public void OnAddPirateRaidSlotsClick(GameObject sender)
	{
		PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("PREMIUM_BUY_ACCOUNT_FOR_RAIDS"));
	}
	
	public void OnInspectUnionClick(string userName)
	{
		PopUpController.Instance.showPopUpWithData("Diplomacy/Unions/Ally_scan_pop_up ", new InspectUnionBasePopUpData(userName));
	}
	
	public static void ShowUnionCounterEspionagePopup(string userName)
	{
		PopUpController.Instance.showPopUpWithData("Diplomacy/Unions/contr_espionage_allice_hel_pop_up", new UnionCounterEspionageData(BaseService<BasesService>.instance.AllUserBases, BaseService<DiplomacyService>.instance.getRelation(userName, PlayerType.USER).bases, userName));
	}
	
	
	public void OnUnionCounterEspionageClick(string userName)
	{
		ShowUnionCounterEspionagePopup(userName);
	}
	

	/// <summary>
	/// A union with a positive expireAt gets only the break message, with no confirmation and no
	/// request. Otherwise a confirmation popup opens with the user's name.
	/// </summary>
	public void OnUnionBreackClick(UnionInfo union)
	{
		if(union.expireAt > 0)
		{
			onBreakUnion(null);
			return;
		}
		
		PopUpController.Instance.showPopUpWithData("Diplomacy/Unions/alliance_disolve_popup", union.userName);
	}
	
	/// <summary>
	/// Closes the confirmation, then sends the break request. The break message appears only once
	/// the response arrives.
	/// </summary>
	public void OnAcceptUnionBreakClick(string userName)
	{
		PopUpController.Instance.closePopup();
		BaseService<DiplomacyService>.instance.UnionBreak(userName, null)
			.AddResponder<Response>(onBreakUnion);
	}
	
	public static void ShowUnionTransportLordsPopup(UnionInfo union)
	{
		SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(union.userName, GoalInfo.HelpGoal, union.bases, PlayerType.USER));
	}
	
	public void OnUnionTransportLordsClick(UnionInfo union)
	{
		ShowUnionTransportLordsPopup(union);
	}
	
	private void onBreakUnion(Response response)
	{
        PopUpController.Instance.showLocalizedMessage("UNION_IS_BREAK");
	}
	
	
	public void OnEspionageBtn(DiplomacyRelationInfo info)
	{
		showEspionageByUserName(info.getUserName, info.playerType, true, null);
	}
	
	public void OnDiplomacyClose()
	{
		PopUpController.Instance.closePopup();
	}

    /// <summary>
    /// Shows the under-development overlay according to the visualization setting, then caches the
    /// diplomacy players' info.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        _diplomacyUnderDevelopment.SetActive(ConfigGeneralVisualization.Instance.FractionsUnderDevelopment);
        
		DiplomacyService.CacheDiplomacyPlayersInfo();
    }
}
