/*
 * Drives lord training in the hangar. Start and cancel requests are sent straight through
 * NetworkCommandsProcessor with a waiting popup. Their callbacks update the lord, the player's
 * deuterium and the hangar UI before reporting success or failure to the caller's callback. The
 * lord id, interval count and callbacks are kept in fields between send and reply, so a second
 * start or cancel sent before the first reply overwrites them. Update finishes trainings that have
 * run out and alerts the player.
 */
using System;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using AstroLords;
using AstroLords.Services;
using AstroLords.Player;
using AstroLords.Domain;

namespace AstroLords.Generals
{
	public sealed class GeneralTrainingController
	{
		private static GeneralTrainingController _instance = null;

		private Action<bool> _onTrainingStarted;

		private long _lordId;
		private int _intervalsCount;

		private Action<bool> _onTrainingCanceled;

		private long _cancelledLordId;

		public GeneralTrainingController()
		{
		}

		public static GeneralTrainingController Instance
		{
			get
			{
				if (_instance == null) 
					_instance = new GeneralTrainingController();
				return _instance;
			}
		}

		public void Update()
		{
			// Each owned lord whose training reports IsFinished is finished and triggers its own
			// alert in this pass.
			foreach(LordInfo lord in PlayerModel.CurrPlayer.OwnLordsArray)
			{
				if(lord.Training == null)
					continue;
				if(lord.Training.IsFinished)
				{
					lord.FinishTraining();
					PopUpController.Instance.showAlertWithMessageKey("HANGAR_TRAINING_FINISHED");
				}
			}
		}

		public void SendHangarTraining(LordInfo lord, int intervalsCount, Action<bool> OnTrainingStarted)
		{
			_onTrainingStarted = OnTrainingStarted;

			_intervalsCount = intervalsCount;

			_lordId = lord.Id;
			// A hungry lord is rejected locally: no request is sent and the callback gets false.
			if(lord.IsHungry)
			{
				PopUpController.Instance.showAlertWithMessageKey("TRAINING_CANT_START_HUNGRY");
				if(_onTrainingStarted != null)
					_onTrainingStarted(false);
				return;
			}

			CommandData request = new CommandData (ServerCommand.HangarStartTraining);
			request.SetLong ("lordId", _lordId);
			request.SetInt ("quantity", intervalsCount);

			NetworkCommandsProcessor.SendToServer (request, OnSendHangarTrainingResponse); 

			WaitingTimerPopup.Show ();
		}

		private void OnSendHangarTrainingResponse(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
		{
			// The popup is hidden first so that it closes on both the error path and the success
			// path.
			WaitingTimerPopup.Hide ();
		
			string error = NetworkCommandsProcessor.GetError (responseData);
			if (error != AppGlobalConstants.ErrorCodes.None) 
			{
				PopUpController.Instance.showAlertWithMessageKey (error);
				if(_onTrainingStarted != null)
					_onTrainingStarted(false);
				return;
			}

			long serverTime = responseData.GetLong ("servt");

			// The lord is looked up again by the stored id rather than kept as a reference.
			LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById (_lordId, false);
			lord.StartTraining (_intervalsCount, serverTime);

			// The cost is the per-interval price times the interval count now on the lord's
			// training; for example, 3 intervals at a price of 20 subtract 60 deuterium.
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount (EntityType.Deuterium, (ConfigLordExperience.Training.PricePerInterval * lord.Training.IntervalsCount));

			// Assigning the index to itself makes the property's setter run again with the same
			// value.
			if(BindingHangarModel.Instance != null) BindingHangarModel.Instance.currentLordIndex = BindingHangarModel.Instance.currentLordIndex;

			if (HangarUiController.Instance != null)
				HangarUiController.Instance.updateShip ();	

			if(_onTrainingStarted != null)
				_onTrainingStarted(true);
		}

		public void SendHangarCancelTraining(LordInfo lord, Action<bool> OnTrainingCanceled)
		{
			_onTrainingCanceled = OnTrainingCanceled;
			
			_cancelledLordId = lord.Id;

			CommandData request = new CommandData (ServerCommand.HangarCancelTraining);
			request.SetLong ("lordId", _cancelledLordId);
			
			NetworkCommandsProcessor.SendToServer (request, OnSendHangarCancelTrainingResponse); 
			
			WaitingTimerPopup.Show ();
		}

		private void OnSendHangarCancelTrainingResponse(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
		{
			WaitingTimerPopup.Hide ();
		
			string error = NetworkCommandsProcessor.GetError (responseData);
			if (error != AppGlobalConstants.ErrorCodes.None) 
			{
				PopUpController.Instance.showAlertWithMessageKey (error);
				if(_onTrainingCanceled != null)
					_onTrainingCanceled(false);
				return;
			}
		
			LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById (_cancelledLordId, false);
			// The payback is read before CancelTraining runs, while lord.Training still holds the
			// training being cancelled.
			int payback = lord.Training.CancelPayback;
			PlayerModel.CurrPlayer.AddToEntitiesCount (EntityType.Deuterium, payback);

			lord.CancelTraining ();

			if(BindingHangarModel.Instance != null) BindingHangarModel.Instance.currentLordIndex = BindingHangarModel.Instance.currentLordIndex;

			if (HangarUiController.Instance != null)
				HangarUiController.Instance.updateShip ();

			if(_onTrainingCanceled != null)
				_onTrainingCanceled(true);
		}
	}
}
