/*
 * Keeps the client-side state of the daily bonus (the current day, its prize slots and the active
 * multiplier) and turns server responses into static events and popups. A singleton is created on
 * first access and subscribes to NetworkCommandsProcessor responses in its constructor. OnLogout
 * unsubscribes it and drops it, so the next access builds a fresh one. DeserializeDailyBonus fills
 * the state from a server payload, then starts a coroutine that waits for scene loading to end
 * before showing the window. Reroll, collect and next-day requests go out through
 * NetworkCommandsProcessor and come back through the subscribed handlers, while MultiplyPrize
 * sends its own command with a per-call callback.
 */
using System.Collections;
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Net;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.UI;
using AstroLords.UI.DailyPrize;


namespace AstroLords.UI.DailyPrize
{
	public class DailyPrizeController
	{
		private static DailyPrizeController _instance;

		/// <summary>
		/// -1 means no day is loaded; a successful collect sets it back to -1.
		/// </summary>
		private int _currentDay = -1;

		private List<DailyPrizeView.Prize> _currentPrizes;

		/// <summary>
		/// Set only when a payload carries a day other than -1 and never cleared on this instance;
		/// the show-window coroutine waits on it.
		/// </summary>
		private bool _dailyBonusDeserialized;

		public bool InitialRollPerformed;

		/// <summary>
		/// Index into DailyRewardConfig multipliers; -1 when the last payload had no "index" key.
		/// </summary>
		private int _currMultiplierInd;

		/// <summary>
		/// Number of successful multiplications stacked on the current index; 0 means no multiplier
		/// applies.
		/// </summary>
		private int _currAccessMultipliersCount;
		
		public static event System.Action<List<DailyPrizeView.Prize>> OnRollPrizesReceived;
		public static event System.Action<List<DailyPrizeView.Prize>> OnRerollPrizesReceived;
		public static event System.Action OnNotEnoughResourcesForRoll;
		public static event System.Action OnBonusCollected;
		public static event System.Action<List<DailyPrizeView.Prize>> OnNextDayActivated;
		public static event System.Action OnNotEnoughResourcesForActivateNextDay;


		/// <summary>
		/// DailyRewardConfig is initialised before the handlers are attached, so TotalMultiplier
		/// and the multiply price lookup have a config to read once responses arrive.
		/// </summary>
		private DailyPrizeController()
		{
			DailyRewardConfig.Init();
			SubscribeHandlers();
		}

		/// <summary>
		/// After OnLogout the next access constructs a new instance, which re-runs config init and
		/// subscription.
		/// </summary>
		public static DailyPrizeController Instance
		{
			get
			{
				if (_instance == null)
					_instance = new DailyPrizeController();
				return _instance;
			}
		}


		/// <summary>
		/// The popup is opened only if it is not already open, but Show is always called, so a
		/// second call refreshes the view with the current prizes and day.
		/// </summary>
		private void ShowDailyPrizeWindow()
		{
			if (!DailyPrizeView.Opened)
			{
				PopUpController.Instance.showPopUp("DailyPrize/DailyPrizePopup");
			}
			DailyPrizeView.Instance.Show(_currentPrizes, _currentDay);
		}

		/// <summary>
		/// Unsubscribing before dropping the reference keeps the old instance's handlers from still
		/// firing alongside those of a later instance.
		/// </summary>
		public static void OnLogout()
		{
			if (_instance != null)
				_instance.UnsubscribeHandlers();
			_instance = null;
		}

		public void SendDailyBonusRerollRequest()
		{
			NetworkCommandsProcessor.Instance.SendDailyBonusRerollRequest();
		}

		public void SendDailyBonusCollectRequest(NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
		{
			NetworkCommandsProcessor.Instance.SendDailyBonusCollectRequest(onResponse);
		}

		public void SendDailyBonusActivateNextDayRequest()
		{
			NetworkCommandsProcessor.Instance.SendDailyBonusActivateNextDayRequest();
		}

		#region handlers

		private void SubscribeHandlers()
		{
			NetworkCommandsProcessor.Instance.OnGetDailyBonusRerollResponse += OnGetDailyBonusRerollResponse;
			NetworkCommandsProcessor.Instance.OnGetDailyBonusCollectResponse += OnGetDailyBonusCollectResponse;
			NetworkCommandsProcessor.Instance.OnGetDailyBonusActivateNextDayResponse += OnGetDailyBonusActivateNextDayResponse;
			NetworkCommandsProcessor.Instance.OnGetDailyBonusAddDaysDebugResponse += OnGetDailyBonusAddDaysDebugResponse;
		}

		public void UnsubscribeHandlers()
		{
			NetworkCommandsProcessor.Instance.OnGetDailyBonusRerollResponse -= OnGetDailyBonusRerollResponse;
			NetworkCommandsProcessor.Instance.OnGetDailyBonusCollectResponse -= OnGetDailyBonusCollectResponse;
			NetworkCommandsProcessor.Instance.OnGetDailyBonusActivateNextDayResponse -= OnGetDailyBonusActivateNextDayResponse;
			NetworkCommandsProcessor.Instance.OnGetDailyBonusAddDaysDebugResponse -= OnGetDailyBonusAddDaysDebugResponse;
		}

		public void DeserializeDailyBonus(CommandData data)
		{
			// An empty payload leaves all earlier state untouched and shows nothing.
			if (data.GetKeys().Length == 0)
				return;

			_currentDay = data.GetInt("day");

			_currentPrizes = ParsePrizes(data);
			
			ParseMultipliers(data);

			// A payload with day -1 still starts the coroutine below, which finishes only if the
			// flag was already set by an earlier payload or is set by a later one.
			if (_currentDay != -1)
				_dailyBonusDeserialized = true;

			DelayAndShowDailyPrizeWindow();
		}

		private void DelayAndShowDailyPrizeWindow()
		{
			GameController.Instance.StartCoroutine(WaitingLoadBaseAndShowingDailyPrizeWindow());
		}

		/// <summary>
		/// Polls once per frame until no scene is loading and the bonus has been deserialized. Each
		/// DeserializeDailyBonus call starts its own coroutine, so several can be waiting at once.
		/// </summary>
		private IEnumerator WaitingLoadBaseAndShowingDailyPrizeWindow()
		{
			while (!string.IsNullOrEmpty(LoadingSceneController.Instance.LoadingSceneName) || !_dailyBonusDeserialized)
				yield return new WaitForEndOfFrame();

			ShowDailyPrizeWindow();
		}

		private void OnGetDailyBonusRerollResponse(CommandData data)
		{
			bool success = data.GetBool("success");

			// Any failure raises OnNotEnoughResourcesForRoll, whatever the error key; the alert
			// appears only when the server sent a key.
			if (!success)
			{
				if (data.ContainsKey("error"))
				{
					string errorKey = data.GetString("error");
					PopUpController.Instance.showAlertWithMessageKey(errorKey);
					Debug.Log("GetDailyBonusRerollResponse returned error = " + errorKey);
				}
				if (OnNotEnoughResourcesForRoll != null)
					OnNotEnoughResourcesForRoll();
			}
			else
			{
				// Only the prize list is replaced; day and multiplier state stay as they were.
				_currentPrizes = ParsePrizes(data);
				if (OnRerollPrizesReceived != null)
					OnRerollPrizesReceived(_currentPrizes);
			}
		}

		private void OnGetDailyBonusCollectResponse(CommandData data)
		{
			bool success = data.GetBool("success");

			// Errors here are only logged; no alert is shown and no event is raised on failure.
			if (data.ContainsKey("error"))
			{
				string errorKey = data.GetString("error");
				Debug.Log("GetDailyBonusCollectResponse returned error = " + errorKey);
			}
			
			if (success)
			{
				// Prizes are granted, scaled by TotalMultiplier (for example, an amount of 10 at
				// multiplier 4 gives 40), before OnBonusCollected fires. State is cleared only
				// afterwards, so listeners can still read it. Multiplier fields are not reset
				// here.
				if (_currentPrizes != null)
					foreach (var prize in _currentPrizes)
						prize.GiveToPlayer(TotalMultiplier);

				if (OnBonusCollected != null)
					OnBonusCollected();
				
				_currentPrizes = null;
				_currentDay = -1;
			}
		}

		private void OnGetDailyBonusActivateNextDayResponse(CommandData data)
		{
			var success = data.GetBool("success");

			if (!success)
			{
				if (data.ContainsKey("error"))
				{
					string errorKey = data.GetString("error");
					PopUpController.Instance.showAlertWithMessageKey(errorKey);
					Debug.Log("GetDailyBonusActivateNextDayResponse returned error = " + errorKey);
				}
				if (OnNotEnoughResourcesForActivateNextDay != null)
					OnNotEnoughResourcesForActivateNextDay();
			}
			else
			{
				// The success payload is parsed as a full daily-bonus payload, which also starts
				// the waiting coroutine; the direct ShowDailyPrizeWindow call below shows the
				// window now, and the coroutine calls it again once its conditions hold.
				DeserializeDailyBonus(data);
				if (OnNextDayActivated != null)
					OnNextDayActivated(_currentPrizes);

				ShowDailyPrizeWindow();
			}

			Debug.Log("GetDailyBonusActivateNextDayResponse");
		}


		/// <summary>
		/// Logs only; no state or UI changes.
		/// </summary>
		private void OnGetDailyBonusAddDaysDebugResponse(CommandData data)
		{
			var success = data.GetBool("success");
			
			Debug.Log("daily bonus prizes = \n" +  data.ToJson());
			
			if (data.ContainsKey("error"))
			{
				string errorKey = data.GetString("error");
				Debug.Log("GetDailyBonusAddDaysDebugResponse returned error = " + errorKey);
			}
			else
			{
				Debug.Log("debug open next day success = " + success);
			}	
		}

		#endregion

		/// <summary>
		/// Each entry of dailyGiftSlots becomes one prize: an enumerated quantity becomes an
		/// EnumeratedPrize, a card becomes an IdentifiablePrize. If a slot holds several, an error
		/// is logged and the last one wins, with cards checked after quantities. A slot with none
		/// adds null, so positions still match the server's slots.
		/// </summary>
		private List<DailyPrizeView.Prize> ParsePrizes(CommandData data)
		{
			var giftSlots = data.GetArray("dailyGiftSlots");

			var result = new List<DailyPrizeView.Prize>();
			var index = 0;
			foreach (CommandData giftSlot in giftSlots)
			{
				CommandData prizeData = giftSlot.GetCommandData("resources");
				EntityContainer container = new EntityContainer(prizeData, true, false);
				DailyPrizeView.Prize prize = null;
				foreach (EntityType type in container.Quantities.Keys)
				{
					if (prize != null)
						Debug.LogError("Received multiple daily prizes per slot from server, this is not allowed");

					prize = new DailyPrizeView.EnumeratedPrize(type, container.GetQuantityInEntityType(type));
				}
				foreach (CardModel identifiyable in container.Identifiables)
				{
					if (prize != null)
						Debug.LogError("Received multiple daily prizes per slot from server, this is not allowed");
						
					prize = new DailyPrizeView.IdentifiablePrize(identifiyable);
				}

				if (prize == null)
					Debug.LogError("Daily prize not found");

				result.Add(prize);
				index++;
			}

			return result;
		}

		/// <summary>
		/// Base multiplier raised to the stack count and rounded; for example, multiplier 2 with
		/// count 3 gives 2^3 = 8. A count of 0 or less returns 1, so index -1 is never looked up.
		/// </summary>
		public int TotalMultiplier
		{
			get
			{
				if (_currAccessMultipliersCount <= 0)
					return 1;
				
				return Mathf.RoundToInt(Mathf.Pow(DailyRewardConfig.Instance.GetMultiplier(_currMultiplierInd), _currAccessMultipliersCount));
			}
		}

		public int CurrMultiplierInd { get { return _currMultiplierInd; } }

		public int MultiplierCount { get { return _currAccessMultipliersCount; } }
		
		private void ParseMultipliers(CommandData data)
		{
			if (data.ContainsKey("index"))
			{
				_currMultiplierInd = data.GetInt("index");
				_currAccessMultipliersCount = data.GetInt("count");
			}
			else
			{
				_currMultiplierInd = -1;
				_currAccessMultipliersCount = 0;
			}
		}

		/// <summary>
		/// After a multiplier has stacked (count &gt; 0), only the same index can be raised;
		/// another index calls back (false, false) without sending. Otherwise the index is stored
		/// before the reply arrives and count+1 is requested. For example, count 2 on index 1 sends
		/// index 1, count 3.
		/// </summary>
		public void MultiplyPrize(int ind, System.Action<bool, bool> onMultiplyResponse)
		{
			if (_currAccessMultipliersCount > 0 && ind != _currMultiplierInd)
			{
				Debug.LogError("Cant switch multipliers when one is activated");
				onMultiplyResponse(false, false);
				return;
			}

			_currMultiplierInd = ind;
			
			CommandData requestData = new CommandData(ServerCommand.DailyGiftMultiply);
			requestData.SetInt("index", ind);
			requestData.SetInt("count", _currAccessMultipliersCount + 1);
			NetworkCommandsProcessor.SendToServer(requestData, (responseData, rd) => OnMultiplyResponse(responseData, rd, onMultiplyResponse));
		}

		private void OnMultiplyResponse(CommandData responseData, CommandData requestData, System.Action<bool, bool> onMultiplyResponse)
		{
			// On a server error nothing is deducted and the callback gets (false, false).
			if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
			{
				if (onMultiplyResponse != null)
					onMultiplyResponse(false, false);

				return;
			}

			// The Deuterium price of the current index is subtracted locally whether or not the
			// multiply succeeded.
			var cost = DailyRewardConfig.Instance.GetMultiplierPrice(_currMultiplierInd).Deuterium;
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, cost);
			
			var multiplied = responseData.GetBool("multiplied");
			// A failed roll resets the stack to 0, losing earlier multiplications. The callback's
			// second argument is true because the request itself went through.
			if (multiplied)
				_currAccessMultipliersCount++;
			else
				_currAccessMultipliersCount = 0;
			
			if (onMultiplyResponse != null)
				onMultiplyResponse(multiplied, true);
		}
	}
}
