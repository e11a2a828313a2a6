/*
 * Renders one player row of a battle lobby from a BattleLobbyPlayerModel. UpdateView stores the
 * model, then turns each optional child object on or off from the model's flags, skipping any
 * reference left unassigned. The kick button sends a kick through ArenaController, and the
 * response hides the waiting indicator and redraws with the stored model. While the kicking panel
 * is active, Update refreshes a countdown each frame from the end time set in UpdateView. The
 * captain arrows pass a shift of -1 or +1 to BattleLobbyView.
 */
using UnityEngine;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;


public class BattleLobbyPlayerView : MonoBehaviour
{
	[SerializeField]
	private AvatarView _playerView;

	[SerializeField]
	private GameObject _kickButtonParent;
	[SerializeField]
	private GameObject _selectCaptainButtonsParent;
	[SerializeField]
	private GameObject _playerIsReadyParent;
	[SerializeField]
	private GameObject _playerIsDeadParent;
	[SerializeField]
	private GameObject _playerIsInBattleParent;
	[SerializeField]
	private GameObject _playerIsWaitingParent;
	[SerializeField]
	private GameObject _waitingCaptainParent;

	[SerializeField]
	private BattleLobbyCaptainView _captainView;

	[SerializeField]
	private GameObject _kickingProcessParent;
	[SerializeField]
	private WaitingArrowWithBlackout _kickingWaiting;
	[SerializeField]
	private UILabel _kickingTimer;
	private long _kickingEndTime;

	[SerializeField]
	private GameObject _isOwner;
	[SerializeField]
	private GameObject _isCurrent;

	[SerializeField]
	private GameObject _orderInQueueParent;
	[SerializeField]
	private UILabel _orderInQueue;

	private Arena.BattleLobbyPlayerModel _shownPlayer;

	public void UpdateView(Arena.BattleLobbyPlayerModel shownPlayer)
	{
		// The model is stored before the null check, so a null call replaces the stored model but
		// leaves every child object as it was.
		_shownPlayer = shownPlayer;
		
		if (shownPlayer == null)
		{
			return;
		}

		if (_playerView != null)
		{
			_playerView.SetUser(shownPlayer.UserName, shownPlayer.AvatarUrl);
		}
		if (_isOwner != null)
		{
			_isOwner.SetActive(shownPlayer.IsOwner);
		}
		if (_isCurrent != null)
		{
			_isCurrent.SetActive(shownPlayer.UserName == PlayerModel.CurrPlayer.Name);
		}
		if (_kickButtonParent != null)
		{
			_kickButtonParent.SetActive(ArenaController.CanKickFromCurrBattle(shownPlayer.UserName));
		}
		if (_playerIsReadyParent != null)
		{
			_playerIsReadyParent.SetActive(shownPlayer.IsReady && !shownPlayer.InBattle);
		}
		if (_playerIsDeadParent != null)
		{
			_playerIsDeadParent.SetActive(shownPlayer.ShipStateInBattle == AstroLords.Domain.ShipState.LeftFromBattle);
		}
		if (_playerIsInBattleParent != null)
		{
			_playerIsInBattleParent.SetActive(shownPlayer.InBattle);
		}
		if (_playerIsWaitingParent != null)
		{
			// The waiting marker is always hidden here, whatever the model says.
			_playerIsWaitingParent.SetActive(false);
		}
		if (_selectCaptainButtonsParent != null)
		{
			// The captain arrows appear only on the current player's row, only before that player
			// is ready or in battle, and only when there is more than one general to cycle
			// through.
			_selectCaptainButtonsParent.SetActive(
				!shownPlayer.IsReady && !shownPlayer.InBattle && shownPlayer.IsCurrent && PlayerModel.CurrPlayer.GeneralsCount > 1);
		}
		if (_waitingCaptainParent != null)
		{
			_waitingCaptainParent.SetActive(!shownPlayer.IsCurrent && !shownPlayer.IsReady && !shownPlayer.Destroyed && !shownPlayer.InBattle);
		}
		// The captain panel covers ready, current, destroyed and in-battle players, while the
		// waiting-captain marker above covers the others. For example, a non-current player who is
		// not ready, not destroyed and not in battle gets only the waiting marker.
		bool captainView = shownPlayer.IsReady || shownPlayer.IsCurrent || shownPlayer.Destroyed || shownPlayer.InBattle;
		if (_captainView != null)
		{
			_captainView.gameObject.SetActive(captainView);
			if (captainView)
			{
				_captainView.UpdateView(shownPlayer);
			}
		}

		if (_kickingProcessParent != null)
		{
			_kickingProcessParent.SetActive(shownPlayer.Kicked);
			// The end time is only recomputed when the kicking panel is assigned; otherwise the
			// timer keeps the previous value.
			_kickingEndTime = shownPlayer.KickedAt + 15000L;
		}
		UpdateKickingTimer();
		
		if (_orderInQueueParent != null)
		{
			// no order if player is not ready player (pirate)
			if (_shownPlayer.Status != Arena.BattleLobbyPlayerModel.StatusInBattle.Ready)
			{
				_orderInQueueParent.gameObject.SetActive(false);
			}
			else
			{
				// no order if there is no pirates in battle
				bool ordered = false;
				// The queue number is shown only once at least one lobby player is destroyed or in
				// battle.
				foreach (var player in ArenaModel.Players)
				{
					if (player.Destroyed || player.InBattle)
					{
						ordered = true;
						break;
					}
				}
				if (!ordered)
				{
					_orderInQueueParent.gameObject.SetActive(false);
				}
				else
				{
					_orderInQueueParent.gameObject.SetActive(true);
					
					// count num of ready players who wait in queue before current
					int num = 0;
					// Counts Ready players from the start of ArenaModel.Players up to and
					// including the shown one. For example, statuses Ready, InBattle, Ready
					// (shown) give 2.
					foreach (var player in ArenaModel.Players)
					{
						if (player.Status == Arena.BattleLobbyPlayerModel.StatusInBattle.Ready)
						{
							num++;
						}
						
						if (player == _shownPlayer)
						{
							break;
						}
					}
					
					_orderInQueue.text = num.ToString();
				}
			}
		}
	}

	void OnDisable()
	{
	}

	public void OnKickPressed()
	{
		if (_kickingWaiting != null)
		{
			_kickingWaiting.ShowWaiting();
		}
		ArenaController.Kick(_shownPlayer.UserName, OnKickResponse);
	}

	private void OnKickResponse(bool success)
	{
		if (_kickingWaiting != null)
		{
			_kickingWaiting.Hide();
		}
		// Redraws with the stored model whether or not the kick succeeded.
		UpdateView(_shownPlayer);
	}

	private void UpdateKickingTimer()
	{
		if (_kickingTimer != null)
		{
			// Integer division truncates the seconds. For example, KickedAt 100000 and ServerTick
			// 107500 give (115000 - 107500) / 1000 = 7, and past the end it stays at 0.
			_kickingTimer.text = (MathHlp.Max(0L, _kickingEndTime - AppGlobalVariables.ServerTick)/1000L).ToString();
		}
	}

	void Update()
	{
		if (_kickingProcessParent != null && _kickingProcessParent.activeSelf)
		{
			UpdateKickingTimer();
		}
	}

	public void OnPrevCaptainPressed()
	{
		BattleLobbyView.ShiftCaptain(-1);
	}

	public void OnNextCaptainPressed()
	{
		BattleLobbyView.ShiftCaptain(1);
	}
}
