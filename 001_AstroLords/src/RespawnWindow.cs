/*
 * Respawn popup shown in battle for the general taking part in it. On enable it shows that general
 * and starts a countdown from the configured respawn wait; if the countdown passes zero and no
 * leave is pending, it leaves the battle automatically. Respawn and leave each show a waiting
 * indicator until the server answers, then close the popup.
 */
using System;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Player;
using Battle;
using UnityEngine;

public class RespawnWindow : MonoBehaviour
{
	[SerializeField]
	private CaptainView _capView;

	[SerializeField]
	private UILabel _remainingTimeLabel;

	[SerializeField]
	private WaitingArrowWithBlackout _respawnWaiting;

	[SerializeField]
	private WaitingArrowWithBlackout _leaveWaiting;

	private float _remainingTime;

	private bool _leaveSent;

	/// <summary>
	/// True while the current ship exists and can be respawned.
	/// </summary>
	public static bool RespawnInProcess
	{
		get
		{
			return BattleInstance.CurrentShip != null && BattleInstance.CurrentShip.CanBeRespawned;
		}
	}

	public static void Show()
	{
		PopUpController.Instance.showPopUp("Battle/RespawnPopup");
	}

	private void OnEnable()
	{
		LordInfo generalById = PlayerModel.CurrPlayer.GetGeneralById(BattleClient.CurrentGeneralIdForBattle, false);
		AppUtils.Assert(!(generalById == null), "Cant find captain to respawn");
		this._capView.SetObservedCaptain(generalById);
		// Reset on every enable, so a reopened popup starts a fresh countdown.
		this._remainingTime = BattleConfig.Instance.WaitingForRespawnTime;
		this._leaveSent = false;
	}

	private void Update()
	{
		this._remainingTime -= Time.deltaTime;
		// Convert.ToInt32 rounds to the nearest integer, so 2.6 s remaining shows 3.
		this._remainingTimeLabel.text = Convert.ToInt32(this._remainingTime) + " " + AstroLordsLocalization.getValue("ARENA_SECONDS");
		// _leaveSent stops the automatic leave from firing every frame while a request is pending.
		if (!this._leaveSent && this._remainingTime < 0f)
		{
			this.OnLeavePressed();
		}
	}

	public void OnLeavePressed()
	{
		this._leaveWaiting.ShowWaiting();
		this._leaveSent = true;
		NetworkCommandsProcessor.Instance.SendLeaveBattleFromBattleScene(BattleClient.CurrentGeneralIdForBattle, BattleClient.EnteredBattleId, delegate(bool success)
		{
			this._leaveWaiting.Hide();
			AppFacade.PopUpController.closePopup();
			BattleClient.ExitBattle();
			this._leaveSent = false;
		});
	}

	private void OnRespawnPressed()
	{
		this._respawnWaiting.ShowWaiting();
		NetworkCommandsProcessor.Instance.SendRespawnInBattle(delegate(bool success)
		{
			this._respawnWaiting.Hide();
			AppFacade.PopUpController.closePopup();
		});
	}
}
