/*
 * Renders one mission entry in a missions list. Show stores a MissionInfo and fills the header,
 * the lords block, optional detail sub-views, action buttons, win/lose markers and the robbery
 * battle time, then asks the main table to reposition. Update then refreshes the countdown every
 * frame while a mission is stored. The button handlers all act on that stored mission: delete and
 * cancel go through the current player's mission list and use callbacks that hide their spinners
 * and, on success, refresh the popup; replay, attack, inspect and join hand off to other
 * controllers. Many serialized references are null-checked, so an unassigned one makes its section
 * skipped instead of failing.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using Battle;
using UnityEngine;

public class MissionView2 : MonoBehaviour
{
	/// <summary>
	/// Table holding the entry's sections; Show repositions it after sections are toggled on or
	/// off.
	/// </summary>
	[SerializeField]
	private UITable _mainTable;

	[SerializeField]
	private UILabel _index;

	[SerializeField]
	private UISprite _ico;

	[SerializeField]
	private UILabel _title;

	[SerializeField]
	private UILabel _status;

	/// <summary>
	/// Shows an absolute date once the mission is finished, otherwise a live countdown; optional.
	/// </summary>
	[SerializeField]
	private UILabel _timeBeforeUpdate;

	[SerializeField]
	private UILabel _sourceBase;

	[SerializeField]
	private UILabel _sourceCoo;

	[SerializeField]
	private UILabel _destinationBase;

	[SerializeField]
	private UILabel _destinationCoo;

	[SerializeField]
	private GameObject _flightForwardParent;

	[SerializeField]
	private GameObject _flightBackwardParent;

	/// <summary>
	/// Background objects, one per mission type; InitHeader leaves at most one of them active.
	/// </summary>
	[SerializeField]
	private GameObject _pirateRaidBack;

	[SerializeField]
	private GameObject _espionageBack;

	[SerializeField]
	private GameObject _robberyBack;

	[SerializeField]
	private GameObject _captureBack;

	[SerializeField]
	private GameObject _assistBack;

	[SerializeField]
	private GameObject _supportBack;

	[SerializeField]
	private GameObject _counterEspionageBack;

	[SerializeField]
	private GameObject _captureEmptyBack;

	[SerializeField]
	private GameObject _explorationBack;

	[SerializeField]
	private GameObject _cyborgsTransportBack;

	[SerializeField]
	private GameObject _captainRelocationBack;

	[SerializeField]
	private GameObject _spiesEvacuationBack;

	[SerializeField]
	private GameObject _escapeBack;

	[SerializeField]
	private EspionageMissionDetails _espionageDetails;

	[SerializeField]
	private CaptainsMissionDetails _captains;

	[SerializeField]
	private GameObject _winParent;

	[SerializeField]
	private GameObject _loseParent;

	[SerializeField]
	private RobbedResourcesMissionDetails _robbedDetails;

	[SerializeField]
	private TransportationMissionDetails _transportationDetails;

	[SerializeField]
	private ExplorationMissionDetails _explorationDetails;

	/// <summary>
	/// Mission shared by every method and handler; while it is null, Update does nothing.
	/// </summary>
	private MissionInfo _missionInfo;

	[SerializeField]
	private GameObject _lordsParent;

	[SerializeField]
	private AvatarView _sourceLord;

	[SerializeField]
	private UILabel _sourceLordStatus;

	[SerializeField]
	private AvatarView _destinationLord;

	[SerializeField]
	private UILabel _destinationLordStatus;

	/// <summary>
	/// When this is unassigned, UpdateButtons skips all button handling, not just the delete
	/// button.
	/// </summary>
	[SerializeField]
	private GameObject _deleteButton;

	[SerializeField]
	private WaitingArrowWithBlackout _deleteWaiting;

	[SerializeField]
	private GameObject _cancelButton;

	[SerializeField]
	private WaitingArrowWithBlackout _cancelWaiting;

	[SerializeField]
	private GameObject _counterAttackButton;

	[SerializeField]
	private GameObject _attackButton;

	[SerializeField]
	private GameObject _inspectButton;

	[SerializeField]
	private GameObject _createNewPirateRaidButton;

	[SerializeField]
	private GameObject _playReplayButton;

	[SerializeField]
	private UILabel _replayStartTime;

	[SerializeField]
	private WaitingArrowWithBlackout _playReplayWaiting;

	[SerializeField]
	private GameObject _saveReplayButton;

	[SerializeField]
	private GameObject _joinButton;

	[SerializeField]
	private ButtonsResizer _resizer;

	[SerializeField]
	private WaitingArrowWithBlackout _inspectWaiting;

	[SerializeField]
	private GameObject _battleStartTimeParent;

	[SerializeField]
	private UILabel _battleStartTime;

	/// <summary>
	/// The mission is stored before the null check, so passing null stops Update's refresh but
	/// leaves the widgets showing the previous mission. InitHeader and UpdateButtons read fields
	/// without further null checks, so a non-null mission must have its source set.
	/// </summary>
	public void Show(MissionInfo missionInfo, int index)
	{
		this._missionInfo = missionInfo;
		if (this._missionInfo == null)
		{
			return;
		}
		this.InitHeader(index);
		this.ShowLords(missionInfo);
		if (this._explorationDetails != null)
		{
			this._explorationDetails.Show(missionInfo);
		}
		if (this._espionageDetails != null)
		{
			this._espionageDetails.Show(missionInfo);
		}
		this.UpdateButtons();
		if (this._captains != null)
		{
			this._captains.Show(this._missionInfo);
		}
		this.UpdateWinLoose();
		if (this._robbedDetails != null)
		{
			this._robbedDetails.Show(missionInfo);
		}
		if (this._transportationDetails != null)
		{
			this._transportationDetails.Show(missionInfo);
		}
		this.UpdateBattleEndsAtView();
		// Deferred to the next frame so the table lays out after all the SetActive calls above
		// have been made.
		MonoBehaviourInstance.ExecuteAtNextFrame(delegate
		{
			MonoBehaviourInstance.RepositionAfterSmallDelay(this._mainTable);
		});
	}

	/// <summary>
	/// Turns the battle result into the viewer's outcome: the attacker's result counts directly,
	/// except for incoming attacks, where it is inverted. For example, an incoming attack with
	/// attacker.isWin false shows the win marker. With no result, both markers are hidden.
	/// </summary>
	private void UpdateWinLoose()
	{
		bool showWin = false;
		bool showLose = false;
		MissionWithResult missionWithResult = this._missionInfo as MissionWithResult;
		if (missionWithResult != null && missionWithResult.result != null)
		{
			if (missionWithResult.accessory != MissionAccessory.INCOMING_ATTACK)
			{
				if (missionWithResult.result.attacker.isWin)
				{
					showWin = true;
				}
				else
				{
					showLose = true;
				}
			}
			else if (missionWithResult.result.attacker.isWin)
			{
				showLose = true;
			}
			else
			{
				showWin = true;
			}
		}
		if (this._winParent != null)
		{
			this._winParent.SetActive(showWin);
		}
		if (this._loseParent != null)
		{
			this._loseParent.SetActive(showLose);
		}
	}

	/// <summary>
	/// The icon, title, status, source, destination and flight-direction widgets are not
	/// null-checked here, so they must be assigned.
	/// </summary>
	private void InitHeader(int index)
	{
		if (this._index != null)
		{
			this._index.text = index.ToString();
		}
		this._ico.spriteName = AtlasManager.GetMissionTypePicName(this._missionInfo.type);
		this._title.text = this._missionInfo.LocalizedTitle;
		this._status.text = this._missionInfo.LocalizedStatus;
		this._sourceBase.text = this._missionInfo.source.name;
		this._sourceCoo.text = this._missionInfo.source.ShownLocationInfo.getFormatedLocation;
		this._destinationBase.text = this._missionInfo.LocalizedDestinationName;
		this._destinationCoo.text = this._missionInfo.LocalizedDestinationCoo;
		this._flightForwardParent.SetActive(this._missionInfo.isMovingToDestination);
		this._flightBackwardParent.SetActive(this._missionInfo.isReturning);
		GameObject shownBack = null;
		// Mission types not listed leave shownBack null, which hides every background below.
		switch (this._missionInfo.type)
		{
		case MissionType.PIRATE_RAID:
			shownBack = this._pirateRaidBack;
			break;
		case MissionType.ESPIONAGE:
			shownBack = this._espionageBack;
			break;
		case MissionType.ROBBERY:
			shownBack = this._robberyBack;
			break;
		case MissionType.CAPTURE:
			shownBack = this._captureBack;
			break;
		case MissionType.ATTACK_ASSISTANCE:
			shownBack = this._assistBack;
			break;
		case MissionType.SUPPORT:
			shownBack = this._supportBack;
			break;
		case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
			shownBack = this._counterEspionageBack;
			break;
		case MissionType.CAPTURE_EMPTY_ASTEROID:
			shownBack = this._captureEmptyBack;
			break;
		case MissionType.EXPLORATION:
			shownBack = this._explorationBack;
			break;
		case MissionType.CYBORGS_TRANSPORTATION:
			shownBack = this._cyborgsTransportBack;
			break;
		case MissionType.LORDS_RELOCATION:
			shownBack = this._captainRelocationBack;
			break;
		case MissionType.SPIES_EVACUATION:
			shownBack = this._spiesEvacuationBack;
			break;
		case MissionType.ESCAPE:
			shownBack = this._escapeBack;
			break;
		}
		// Each background is activated only if it is the chosen one, so a background left over
		// from a previously shown mission gets turned off.
		this._pirateRaidBack.SetActive(this._pirateRaidBack == shownBack);
		this._espionageBack.SetActive(this._espionageBack == shownBack);
		this._robberyBack.SetActive(this._robberyBack == shownBack);
		this._captureBack.SetActive(this._captureBack == shownBack);
		this._assistBack.SetActive(this._assistBack == shownBack);
		this._supportBack.SetActive(this._supportBack == shownBack);
		this._counterEspionageBack.SetActive(this._counterEspionageBack == shownBack);
		this._captureEmptyBack.SetActive(this._captureEmptyBack == shownBack);
		this._explorationBack.SetActive(this._explorationBack == shownBack);
		this._cyborgsTransportBack.SetActive(this._cyborgsTransportBack == shownBack);
		this._captainRelocationBack.SetActive(this._captainRelocationBack == shownBack);
		this._spiesEvacuationBack.SetActive(this._spiesEvacuationBack == shownBack);
		this._escapeBack.SetActive(this._escapeBack == shownBack);
		this.UpdateTime();
	}

	/// <summary>
	/// For an unfinished mission, the remaining time is nextUpdateDate minus the server tick,
	/// clamped at zero. For example, nextUpdateDate 1000 with ServerTick 1200 shows zero, not a
	/// negative span.
	/// </summary>
	private void UpdateTime()
	{
		if (this._timeBeforeUpdate != null)
		{
			if (this._missionInfo.IsFinished)
			{
				this._timeBeforeUpdate.text = this._missionInfo.nextUpdateDate.ToDateTimeString();
			}
			else
			{
				this._timeBeforeUpdate.text = MathHlp.Max(0L, this._missionInfo.nextUpdateDate - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);
			}
		}
	}

	/// <summary>
	/// Runs every frame so the countdown keeps moving without Show being called again.
	/// </summary>
	private void Update()
	{
		if (this._missionInfo == null)
		{
			return;
		}
		this.UpdateTime();
	}

	public void OnDetailsPressed()
	{
		// Only the mission id is passed on; the popup resolves the details from it.
		MissionsPopup.Instance.OnDetailsPressed(this._missionInfo.id);
	}

	/// <summary>
	/// The lords block is hidden when both flight ends belong to the same user or there is no
	/// destination user. The status labels mark the source as winner when the attacker won, with no
	/// inversion by accessory, unlike UpdateWinLoose.
	/// </summary>
	private void ShowLords(MissionInfo mission)
	{
		if (this._lordsParent == null)
		{
			return;
		}
		string flightSourceUsername = mission.FlightSourceUsername;
		string flightDestinationUsername = mission.FlightDestinationUsername;
		if (flightSourceUsername == flightDestinationUsername || string.IsNullOrEmpty(flightDestinationUsername))
		{
			this._lordsParent.SetActive(false);
			return;
		}
		this._lordsParent.SetActive(true);
		this._sourceLord.SetUser(flightSourceUsername);
		this._destinationLord.SetUser(flightDestinationUsername);
		MissionWithResult missionWithResult = mission as MissionWithResult;
		if (missionWithResult == null || missionWithResult.result == null)
		{
			this._sourceLordStatus.gameObject.SetActive(false);
			this._destinationLordStatus.gameObject.SetActive(false);
		}
		else
		{
			this._sourceLordStatus.gameObject.SetActive(true);
			this._destinationLordStatus.gameObject.SetActive(true);
			if (missionWithResult.result.attacker.isWin)
			{
				this._sourceLordStatus.text = AstroLordsLocalization.getValue("WINNER");
				this._destinationLordStatus.text = AstroLordsLocalization.getValue("LOSER");
			}
			else
			{
				this._sourceLordStatus.text = AstroLordsLocalization.getValue("LOSER");
				this._destinationLordStatus.text = AstroLordsLocalization.getValue("WINNER");
			}
		}
	}

	/// <summary>
	/// Recomputes every action button from the mission state, then lets the resizer lay out the
	/// visible ones.
	/// </summary>
	private void UpdateButtons()
	{
		if (this._deleteButton == null)
		{
			return;
		}
		this._deleteButton.SetActive(this._missionInfo.IsFinished);
		// Cancel is offered only for the player's own mission that is still running, not already
		// canceled and not on its way back.
		this._cancelButton.SetActive(!this._missionInfo.IsFinished && !this._missionInfo.canceled && this._missionInfo.accessory == MissionAccessory.OWN && !this._missionInfo.isReturning);
		// Counter-attack needs an incoming attack whose source user has a diplomacy relation with
		// at least one base.
		bool canCounterAttack = this._missionInfo.accessory == MissionAccessory.INCOMING_ATTACK;
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(this._missionInfo.FlightSourceUsername, PlayerType.USER);
		if (relation == null || relation.basesCount == 0)
		{
			canCounterAttack = false;
		}
		this._counterAttackButton.SetActive(canCounterAttack);
		DiplomacyBaseInfo diplomacyBaseInfo = null;
		if (this._missionInfo.destination != null && this._missionInfo.destination.destinationBase != null)
		{
			// A base is looked up only when the destination and its base are present; otherwise
			// attack and inspect stay hidden.
			diplomacyBaseInfo = BaseService<DiplomacyService>.instance.GetBase(this._missionInfo.destination.originalUserName, this._missionInfo.destination.destinationBase.id);
		}
		bool finishedEspionageOrRobbery = (this._missionInfo.type == MissionType.ESPIONAGE || this._missionInfo.type == MissionType.ROBBERY) && this._missionInfo.IsFinished;
		this._attackButton.SetActive(finishedEspionageOrRobbery && diplomacyBaseInfo != null);
		this._inspectButton.SetActive(finishedEspionageOrRobbery && diplomacyBaseInfo != null);
		this._createNewPirateRaidButton.SetActive(this._missionInfo.IsFinished && this._missionInfo.type == MissionType.PIRATE_RAID);
		MissionWithResult missionWithResult = this._missionInfo as MissionWithResult;
		if (missionWithResult != null && missionWithResult.result != null)
		{
			this._playReplayButton.SetActive(true);
			this._saveReplayButton.SetActive(true);
			this._replayStartTime.text = missionWithResult.result.BattleStartTime.ToDateTimeString();
		}
		else
		{
			this._playReplayButton.SetActive(false);
			this._saveReplayButton.SetActive(false);
		}
		RobberyMissionInfo robberyMissionInfo = this._missionInfo as RobberyMissionInfo;
		// The join window is a percentage of the current flight leg. With previousUpdateDate 0,
		// nextUpdateDate 1000 and a configured 30, joinWindow is 300. At ServerTick 250,
		// joinTimeLeft is 50 and the button shows; at tick 350 it is −50 and the button is hidden.
		long flightDuration = this._missionInfo.nextUpdateDate - this._missionInfo.previousUpdateDate;
		long joinWindow = (long)(MissionConfig.Instance.DeniedTimeIntervalInPercentageForAssistMission / 100f * flightDuration);
		long joinTimeLeft = joinWindow - (AppGlobalVariables.ServerTick - this._missionInfo.previousUpdateDate);
		// Join is offered only for robbery missions with UNION accessory that are still moving to
		// the destination within that window.
		this._joinButton.SetActive(robberyMissionInfo != null && robberyMissionInfo.accessory == MissionAccessory.UNION && robberyMissionInfo.status == RobberyMissionStatus.MOVING_TO_DESTINATION && joinTimeLeft > 0L);
		this._resizer.Resize();
	}

	public void OnCreateNewPirateRaidPressed()
	{
		// Opens the pirate-raid sender preset to this mission's source base.
		SendMissionWithCyborgsPopup.ShowSendPirateRaid(this._missionInfo.source.id);
	}

	/// <summary>
	/// The inspect button is shown only when the destination and its base exist, which this handler
	/// reads directly. The spinner stays until WatchPlayerBase calls back.
	/// </summary>
	public void OnInspectPressed()
	{
		this._inspectWaiting.ShowWaiting();
		EspionagePopUpBehaviour.WatchPlayerBase(this._missionInfo.destination.originalUserName, this._missionInfo.destination.destinationBase.id, delegate
		{
			this._inspectWaiting.Hide();
		});
	}

	public void OnDeletePressed()
	{
		this._deleteWaiting.ShowWaiting();
		// The single id is wrapped in a list; OnMissionDeleted receives the outcome.
		PlayerModel.CurrPlayer.Missions.removeMission(new List<string>
		{
			this._missionInfo.id
		}, new Action<bool>(this.OnMissionDeleted));
	}

	/// <summary>
	/// The spinner is hidden whether or not the removal succeeded; only success sends the popup
	/// back to the headers view.
	/// </summary>
	private void OnMissionDeleted(bool success)
	{
		this._deleteWaiting.Hide();
		if (success)
		{
			MissionsPopup.Instance.OnHeadersPressed();
		}
	}

	/// <summary>
	/// Same flow as delete: spinner, server request, then OnMissionCanceled.
	/// </summary>
	public void OnCancelPressed()
	{
		this._cancelWaiting.ShowWaiting();
		PlayerModel.CurrPlayer.Missions.cancelMission(this._missionInfo.id, new Action<bool>(this.OnMissionCanceled));
	}

	/// <summary>
	/// Mirrors OnMissionDeleted: always hide the spinner, and refresh the headers only on success.
	/// </summary>
	private void OnMissionCanceled(bool success)
	{
		this._cancelWaiting.Hide();
		if (success)
		{
			MissionsPopup.Instance.OnHeadersPressed();
		}
	}

	/// <summary>
	/// The relation is checked again at press time, so a user who has lost all bases since the
	/// buttons were built opens nothing.
	/// </summary>
	public void OnAttackPressed()
	{
		string flightSourceUsername = this._missionInfo.FlightSourceUsername;
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(flightSourceUsername, PlayerType.USER);
		if (relation != null && relation.basesCount != 0)
		{
			SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(relation.getUserName, relation.playerType));
		}
	}

	/// <summary>
	/// The cast and the result access assume a battle result; the replay button is shown only when
	/// one exists.
	/// </summary>
	public void OnPlayReplayPressed()
	{
		this._playReplayWaiting.ShowWaiting();
		string battleId = (this._missionInfo as MissionWithResult).result.battleId;
		BattleRepeatController.Instance.PlayBattleRepeatRequest(battleId, string.Empty, new Action<bool>(this.OnPlayReplayResponse));
	}

	/// <summary>
	/// The success flag is ignored; the only effect is hiding the spinner.
	/// </summary>
	private void OnPlayReplayResponse(bool success)
	{
		this._playReplayWaiting.Hide();
	}

	/// <summary>
	/// Same assumption about the result as OnPlayReplayPressed, but without a spinner or callback.
	/// </summary>
	public void OnSaveReplayPressed()
	{
		string battleId = (this._missionInfo as MissionWithResult).result.battleId;
		BattleRepeatController.SaveReplay(battleId);
	}

	/// <summary>
	/// The join button is shown only for robbery missions, so this cast yields a mission there.
	/// </summary>
	public void OnJoinMissionPressed()
	{
		MissionUIController.ShowJoinMissionWindow(this._missionInfo as RobberyMissionInfo);
	}

	/// <summary>
	/// Only the exploration and espionage detail views are hidden here; the other detail views are
	/// left as they are.
	/// </summary>
	public void Hide()
	{
		if (this._explorationDetails != null)
		{
			this._explorationDetails.Hide();
		}
		if (this._espionageDetails != null)
		{
			this._espionageDetails.Hide();
		}
	}

	/// <summary>
	/// For a robbery that is still moving to its destination, shows nextUpdateDate as an absolute
	/// time; otherwise the block is hidden.
	/// </summary>
	private void UpdateBattleEndsAtView()
	{
		if (this._battleStartTimeParent == null)
		{
			return;
		}
		RobberyMissionInfo robberyMissionInfo = this._missionInfo as RobberyMissionInfo;
		bool robberyMovingToDestination = robberyMissionInfo != null && robberyMissionInfo.status == RobberyMissionStatus.MOVING_TO_DESTINATION;
		this._battleStartTimeParent.SetActive(robberyMovingToDestination);
		if (robberyMovingToDestination)
		{
			this._battleStartTime.text = robberyMissionInfo.nextUpdateDate.ToDateTimeString();
		}
	}
}
