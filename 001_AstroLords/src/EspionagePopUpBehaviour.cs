/*
 * Drives the espionage popup for one enemy base. It copies EspionagePopUpData into labels, the
 * avatar and the buttons, and redraws whenever the data changes or DiplomacyService raises
 * OnDiplomacyChange. Static helpers serve other screens as well. Evacuation asks for confirmation,
 * then either starts a spy evacuation mission or breaks the link with the enemy. The send-spies
 * helpers open the spy window with a SendSpiesPopUpData. Watching checks the access level, asks
 * BaseController2 to inspect the base and, when the response arrives, closes popups and switches
 * to the base scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Diplomacy.Domain;
using UnityEngine;

public class EspionagePopUpBehaviour : BaseRecursiveDataTypeObserverBehaviour<EspionagePopUpData>
{

    [SerializeField]
    private UILabel _accessLevelLabel;
    [SerializeField]
    private UILabel _attemptsCathLabel;
    [SerializeField]
    private UILabel _spiesLostLabel;
    [SerializeField]
    private UILabel _enemySpiesKilledLabel;
    [SerializeField]
    private UILabel _quantitySpiesLabel;

    [SerializeField]
    private UILabel _nameEnemyLabel;
    [SerializeField]
    private Renderer _avatarRenderer;
    
    [SerializeField]
    private UIButton _sabotageButton;
    [SerializeField]
    private UIButton _evacuateButton;
    [SerializeField]
    private UIButton _watchButton;

    [SerializeField]
    private BoxCollider _enemyButton;

    [SerializeField]
    private GameObject _goIsActiveSabotage;

    [SerializeField]
    private UILabel _sabotageValueLabel;

    [SerializeField]
    private WaitingArrowWithBlackout _watchWaiting;

    [SerializeField] private UILabel _fourLevelAccessTip;

    private EspionagePopUpData _data;

    [SerializeField]
    private WaitingArrowWithBlackout _createEvacuationWaiting;
    
    /// <summary>
    /// Returns true, after showing an alert, only when the list is empty; false means there is at
    /// least one base.
    /// </summary>
    public static bool assertNotEnoughEnemyBases(IList bases
        )
    {

        if (bases.Count == 0)
        {
            PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES");
            return true;
        }
            

        return false;

    }

    public override void OnEnable()
    {
        _watchWaiting.Hide();
        // Subscribing here and unsubscribing in OnDisable means diplomacy changes redraw the popup
        // only while it is enabled.
        DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;
        base.OnEnable();
    }

    public override void OnDisable()
    {
        DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
        base.OnDisable();
    }

    protected override void DataHasChanged(string key, EspionagePopUpData data)
    {
        // Must be set before anything below reads AsteroidSeenBecauseOfFourthLevelOnOtherAster,
        // which reads _data.
        _data = data;
        base.DataHasChanged(key, data);

        SetValueToListener(data, gameObject);

        // For null data only the listener is updated; labels keep their previous values.
        if(data == null)
            return;

        GameObjectUtils.setActive(_fourLevelAccessTip.gameObject, AsteroidSeenBecauseOfFourthLevelOnOtherAster);
        _fourLevelAccessTip.text = string.Format(AstroLordsLocalization.getValue("FOURTH_LEVEL_ACCESS_TIP"), data.getFourthAccessAsteroidName);

        // Aliens use the configured alien avatar guid for both arguments. Other players' avatars
        // are fetched by user name.
        if (data.playerType == PlayerType.ALIEN)
        {
            var guid = ConfigController.Instance.getConfig<ProfileConfig>().AlienAvatar;
            BaseService<AvatarDownloadService>.instance.GetPlayerAvatarTextureByGuid(guid, guid, OnAvatarDownloaded);
        }
        else
        {
            BaseService<AvatarDownloadService>.instance.GetAvatarTextureByName(GetData.getUserName, OnAvatarDownloaded);
        }
        
        RefreshInfo();
    }

    private bool AsteroidSeenBecauseOfFourthLevelOnOtherAster
    {
        // True only when there are several bases, no access has been obtained on the current one,
        // and a fourth-access asteroid name exists. It drives the tip and disables evacuation.
        get { return _data.bases.Count > 1 && _data.currentBaseInfo.obtainedAccessLevel == ObtainedAccessLevel.NONE && _data.getFourthAccessAsteroidName != String.Empty; }
    }

    public void OnEvacuationBtnClick(WarBaseInfo destination)
    {
        ConfirmationPopup.Show(confirmed => OnEvacuationBtnConfirmed(confirmed, destination), AstroLordsLocalization.getValue("DIPLOMACY_EVACUATION_CONFIRMATION"));
    }

    public static void OnEvacuationBtnConfirmed(bool confirmed, WarBaseInfo evacuationDestination)
    {
        if (!confirmed)
        {
            return;
        }

        // The popup is closed before the mission or the link break is requested.
        PopUpController.Instance.closePopup();

        // The relation is always looked up as PlayerType.USER.
        var enemy = BaseService<DiplomacyService>.instance.getRelation(evacuationDestination.relationship.userName, PlayerType.USER);
        
        var spiesCount = BaseService<DiplomacyService>.instance.mySpiesOnEnemyBase(evacuationDestination.id, enemy.userName);
 
        // Spies on the chosen base are evacuated. Otherwise spiesCount starts from that base and
        // adds every other enemy base, and the link is broken only if the total is still zero.
        // Example: 0 spies on the chosen base and 2 elsewhere shows the alert instead.
        if (spiesCount > 0)
        {
            PlayerModel.CurrPlayer.Missions.MissionCreateSpiesEvacuation(enemy.getUserName, enemy.playerType, evacuationDestination.id, false, null);
        }
        else
        {
            foreach (WarBaseInfo d in enemy.bases)
            {
                if(d.id == evacuationDestination.id)
                    continue;
                
                spiesCount += BaseService<DiplomacyService>.instance.mySpiesOnEnemyBase(d.id, enemy.getUserName);
            }

            if (spiesCount == 0)
            {
                BaseService<DiplomacyService>.instance.breakLinkWithEnemyCommand(enemy.getUserName, enemy.playerType);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("UNABLE_TO_BREAK_LINK_WITH_ACTIVE_SPIES");
            }
        }
    }

    public void OnSendSpiesBtnClick(EspionagePopUpData data)
    {
        // Only bases that already have spies are offered as sources. The enemy base is preset as
        // the target, so the destination list is not used to choose one.
        var dataType = new SendSpiesPopUpData(MissionType.ESPIONAGE, bases : data.basesWithSpies, userName : data.getUserName, sendMessageReceiver : null, playerType: data.playerType, destinationBase: data.currentBaseInfo);
        PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window", dataType);
    }

    public static void ShowAddSpiesWindow(DiplomacyRelationInfo relation, WarBaseInfo baseModel)
    {
        // Offers all of the player's extended bases as sources and the relation's bases as
        // targets. baseModel is the preset target, which takes priority over the first relation
        // base.
        var sendSpiesPopUpData = new SendSpiesPopUpData(
            MissionType.ESPIONAGE, 
            AstroLords.Services.BaseService<BasesService>.instance.ExtendedBases, 
            relation.userName, 
            relation.bases, 
            playerType: AstroLords.Services.DiplomacyService.GetPlayerTypeFromName(relation.userName),
            destinationBase: baseModel);

        PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window", sendSpiesPopUpData);
    }
    public void OnWatchBtnClick(WarBaseInfo data)
    {
        // The waiting arrow is shown now, and the inspection request starts on the next frame.
        _watchWaiting.ShowWaiting();
        MonoBehaviourInstance.ExecuteAtNextFrame(() => WatchPlayerBase(data.relationship.getUserName, data.id));
    }

    private static int GetAccessLevel(string playerName, PlayerType playerType, long baseId)
    {
        // Returns 0 for an unknown base or a base type other than the ones below. A union base
        // returns 4 whatever level is stored, and a WarBaseInfo returns its own accessLevel, for
        // example 2.
        var relationBase = BaseService<DiplomacyService>.instance.getRelationBase(playerName, playerType, baseId);
        
        if (relationBase == null)
            return 0;

		if(relationBase is DiplomacyBaseInfo)
		{
			var db = relationBase as DiplomacyBaseInfo;

			if(db.relationship.relationship == DiplomacyRelationship.UNION)
                return 4;
		}

        if (!(relationBase is WarBaseInfo))
            return 0;
        
        return (relationBase as WarBaseInfo).accessLevel;
    }

    public static void WatchPlayerBase(string playerName, long baseId)
    {
        WatchPlayerBase(playerName, baseId, null);
    }

    public static void WatchPlayerBase(string playerName, long baseId, Action onComplete)
    {
        var playerType = DiplomacyService.GetPlayerTypeFromName(playerName);
        var accessLevel = GetAccessLevel(playerName, playerType, baseId);
        
        // At level 0 no request is sent. onComplete still runs, so a caller waiting on it is not
        // left hanging.
        if (accessLevel == 0)
        {
            PopUpController.Instance.showAlertWithMessageKey("INSPECTION_ON_0_ACCESS_LEVEL_WARNING");

            if (onComplete != null)
                onComplete();

            return;
        }

        // The source scene is recorded only when the shown player is the current player. Starting
        // from another player's base keeps the earlier value.
        if (BaseView2.ShownPlayer == PlayerModel.CurrPlayer)
        {
            SceneInspectionCalledFrom = Scene.CurrentScene;
        }
        
        // The alien flag comes from the player type derived from the name.
        BaseController2.SendInspectBase(playerName, playerType == PlayerType.ALIEN, () =>
                                                                                    {
                                                                                        OnInspectResponse(playerName, baseId, onComplete);
                                                                                    });
    }

    public static string SceneInspectionCalledFrom { get; private set; }

    static void OnInspectResponse(string playerName, long baseId, Action onComplete)
    {
        // Closes two popups one at a time, then all remaining ones, before the view is switched.
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closeAllPopups();

        // The shown player is set before any scene load, so the base scene opens on the inspected
        // base.
        BaseView2.SetShownPlayer(playerName, baseId);

        // onComplete runs after the base scene loads, or immediately if that scene is already
        // open.
        if (Scene.CurrentScene != "base")
        {
            Scene.LoadScene("base", false, false, onComplete);
        }
        else
        {
            if (onComplete != null)
                onComplete();
        }
    }

    public static void WatchEmptyBase()
    {
        // A null name and id -1 go through the same access check and inspection path as a real
        // base.
        WatchPlayerBase(null, -1);
    }
    
    public void OnSabotageClick(EspionagePopUpData data)
    {
        // Sabotage on aliens is rejected with an alert. Below BUILDINGS obtained access, the click
        // is ignored without a message.
        if (DiplomacyService.GetPlayerTypeFromName(data.getUserName) == PlayerType.ALIEN)
        {
            PopUpController.Instance.showAlertWithMessageKey("SABOTAGE_ON_ALIEN_NOT_POSSIBLE");
            return;
        }
        
        if (data.currentBaseInfo.obtainedAccessLevel < ObtainedAccessLevel.BUILDINGS)
            return;
        
        SabotagePopUpObserver.Show(data.currentBaseInfo);
    }

    private void RefreshInfo()
    {
        // Copies the latest obtained access and sabotage type from DiplomacyService into the data
        // before the labels are set. Non-war bases leave the data unchanged.
        var baseInfo = BaseService<DiplomacyService>.instance.getRelationBase(GetData.getUserName, GetData.playerType, GetData.currentBaseInfo.id);
        var warBaseInfo = baseInfo as WarBaseInfo;

        if (warBaseInfo != null)
        {
            GetData.currentBaseInfo.obtainedAccessLevel = warBaseInfo.obtainedAccessLevel;
            GetData.currentBaseInfo.sabotageType = warBaseInfo.sabotageType;
        }
        
        _accessLevelLabel.text = GetData.currentBaseInfo.accessLevel.ToString();
        _attemptsCathLabel.text = GetData.currentBaseInfo.attemptsCath.ToString();
        _spiesLostLabel.text = GetData.currentBaseInfo.spiesLost.ToString();
        _enemySpiesKilledLabel.text = GetData.currentBaseInfo.enemySpiesKilled.ToString();
        // The spy count comes from DiplomacyService, not from the popup data.
        _quantitySpiesLabel.text = BaseService<DiplomacyService>.instance.mySpiesOnEnemyBase(GetData.currentBaseInfo.id, GetData.getUserName ).ToString();

        _nameEnemyLabel.text = GetData.getUserName;

        // The enemy name button is clickable only for human players.
        _enemyButton.enabled = (GetData.playerType == PlayerType.USER);

        _sabotageButton.isEnabled = GetData.currentBaseInfo.obtainedAccessLevel >= ObtainedAccessLevel.BUILDINGS && GetData.playerType == PlayerType.USER;
        _sabotageButton.isEnabled =  BaseService<DiplomacyService>.instance.mySpiesOnEnemyBase(GetData.currentBaseInfo.id, GetData.getUserName ) != 0;

        // Watching requires at least BUILDINGS obtained access.
        _watchButton.isEnabled = GetData.currentBaseInfo.obtainedAccessLevel >= ObtainedAccessLevel.BUILDINGS;
        _evacuateButton.isEnabled = !AsteroidSeenBecauseOfFourthLevelOnOtherAster; 

        // The sabotage marker and its description appear only while a sabotage is active. The
        // description uses the base's CalcSabotagePercentage.
        GameObjectUtils.setActive(_goIsActiveSabotage, GetData.currentBaseInfo.sabotageType != SabotageType.NONE);

        if (GetData.currentBaseInfo.sabotageType != SabotageType.NONE)
        {
            _sabotageValueLabel.text = DiplomacyRelationView.GetLocalizedSabotageDescription(GetData.currentBaseInfo.sabotageType, GetData.currentBaseInfo.CalcSabotagePercentage());
        }

    }

    private void OnSelectionChange()
    {
        RefreshInfo();
    }

    private void OnAvatarDownloaded(Texture texture, string avatarName)
    {
        // If no renderer is assigned, the downloaded texture is dropped.
        if (_avatarRenderer != null)
        {
            _avatarRenderer.material.mainTexture = texture;
        }
    }

    void OnDiplomacyChange()
    {
        RefreshInfo();
    }
}
