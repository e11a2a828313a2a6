/*
 * Shows whether the displayed starbase is open or closed and sends requests to open it, close it
 * or speed up a pending switch. Init subscribes the view to the model; each model notification
 * calls UpdateView, which shows or hides panels from Enabled, Switching and Accelerated, and from
 * whether the shown base grants full control. While a switch is running, Update redraws the
 * countdown and progress bar, but only when the whole-second part changes. Every button press
 * shows a waiting overlay and sends a request; the shared OnResponse callback hides the overlay.
 */
using System;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Base.Buildings;
using AstroLords.Player;

namespace AstroLords.Base.Buildings
{
	public class StarbaseSwitchView : MonoBehaviour, IObserver
	{
		[SerializeField]private GameObject _openedParent;
		[SerializeField]private GameObject _closedParent;
		[SerializeField]private GameObject _openParent;
		[SerializeField]private GameObject _closeParent;
		[SerializeField]private GameObject _accelerateParent;
		[SerializeField]private GameObject _inProgressParent;
		[SerializeField]private UISlider _progressbar;
		[SerializeField]private UILabel _progressLabel;
		[SerializeField]private WaitingArrowWithBlackout _waiting;
	
		private long _shownRemainingTime;
		private IReadonlyStarbaseSwitch _model;

		/// <summary>
		/// Called by the model's observer notification; the view reads all state from the model
		/// again instead of using the argument.
		/// </summary>
		void IObserver.UpdateData(IObservable data)
		{
			UpdateView();
		}

		/// <summary>
		/// Moves the observer subscription from the old model to the new one, so a view reused for
		/// another base stops reacting to the first.
		/// </summary>
		public void Init(IReadonlyStarbaseSwitch model)
		{
			if (_model != null)
				_model.RemoveObserver(this);
			
			_model = model;
			
			if (_model != null)
				_model.AddObserver(this);
			
			if (_waiting != null)
				_waiting.Hide();
			// Resets the cached countdown so the timer compares against a fresh value for the new
			// model and does not keep the previous model's second.
			_shownRemainingTime = long.MinValue;
			UpdateView();
		}

		/// <summary>
		/// Clears the model, so Init must be called again after the object is re-enabled before
		/// UpdateView or UpdateTimer can read it.
		/// </summary>
		void OnDisable()
		{
			if (_model != null)
			{
				_model.RemoveObserver(this);
				_model = null;
			}
		}

		private void UpdateView()
		{
			if (_openedParent != null)
				_openedParent.SetActive(_model.Enabled);

			if (_closedParent != null)
				_closedParent.SetActive(!_model.Enabled);

			// Only FULL_CONTROLL access shows the open, close and accelerate buttons; the state
			// panels are shown at any access level.
			bool fullAccess = BaseView2.ShownBase.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL;

			if (_openParent != null)
				_openParent.SetActive((!_model.Enabled) && (!_model.Switching) && fullAccess);

			if (_closeParent != null)
				_closeParent.SetActive(_model.Enabled && (!_model.Switching) && fullAccess);

			// Acceleration is offered only while a switch is running from the enabled state and
			// has not already been accelerated.
			if (_accelerateParent != null)
				_accelerateParent.SetActive(_model.Enabled && (_model.Switching) && (!_model.Accelerated) && fullAccess);

			if (_inProgressParent != null)
			{
			    if (!_model.Switching)
			    {
				    _inProgressParent.SetActive(false);
			    }
			    else
			    {
					_inProgressParent.SetActive(true);
				    UpdateTimer();
			    }
			}
		}

		private void Update()
		{
			UpdateTimer();
		}
	
		private void UpdateTimer()
		{
			if (!_model.Switching) return;
		
			long remainingTime = _model.SwitchingEndTime - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
			// Whole seconds are compared through integer division: 5400 and 5001 both give 5, so
			// nothing is redrawn; 4999 gives 4 and triggers a redraw.
			if (remainingTime / 1000 != _shownRemainingTime / 1000)
			{
				_shownRemainingTime = remainingTime;
				// Progress is the elapsed fraction: a duration of 60000 with 15000 remaining gives
				// 1 - 0.25 = 0.75.
				_progressbar.sliderValue = 1f - (float)_shownRemainingTime / (float)_model.SwitchingDuration;
				_progressLabel.text = _shownRemainingTime.ToDayHourMinutesSecondsString();
			}
		}

	    public void OnOpenPressed()
	    {
		    if (_waiting != null)
			    _waiting.ShowWaiting();

		    StarbaseController.SendStarbaseSwitchState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, true, OnResponse);
	    }

	    public void OnClosePressed()
	    {
		    if (_waiting != null)
			    _waiting.ShowWaiting();

		    StarbaseController.SendStarbaseSwitchState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, false, OnResponse);
	    }

		public void OnAcceleratePressed()
		{
			// The cost is the summed quantity of the configured disablingAccelerationPrice, shown
			// as deuterium; the request is sent only from the confirmation callback.
			int deuteriumAmount = Configs.ConfigController.Instance.getConfig<Domain.Config.StarbaseConfig>().disablingAccelerationPrice.GetSumQuantity();
			SpendingConfirmationPopup.Show(OnAccelerateConfirmed, AstroLordsLocalization.getValue("ACCELERATE_STARBASE_DISABLING"), deuteriumAmount, CurrencyType.DEUTERIUM);
		}

		private void OnAccelerateConfirmed(bool confirmed)
		{
			if (!confirmed) return;

			if (_waiting != null)
				_waiting.ShowWaiting();

			StarbaseController.SendStarbaseAccelerateSwitchingState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, OnResponse);
	    }

	    /// <summary>
	    /// The success flag is ignored; the panels change only when the model notifies its
	    /// observers.
	    /// </summary>
	    private void OnResponse(bool success)
	    {
		    if (_waiting != null)
			    _waiting.Hide();
	    }
	}
}
