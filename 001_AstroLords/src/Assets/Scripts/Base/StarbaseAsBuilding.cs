/*
 * Shows a starbase building in the base scene. It swaps in a pooled starbase model whose weapon
 * count comes from the building level. It places floating status indicators and per-cannon repair
 * sliders above the model, and refreshes them each frame while the player is logged in.
 * SetBuildingModel builds the model, Init creates the indicator objects once, and Update keeps
 * them in step with the read-only starbase model. NotifyObservers calls each registered observer,
 * while the batch-change methods throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Observers;
using AstroLords.Player;

using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Clean.Configuration;

using UnityEngine;

namespace Assets.Scripts.Base
{
	/// <summary>
	/// Starbase as eclipsed warships.
	/// </summary>
	/// <history>
	/// Created 26.05.2014
	/// </history>
	public class StarbaseAsBuilding : Building, IObservable
	{
		/// <summary>
		/// Parent for the starbase model, which is placed there at zero local position, identity
		/// rotation and unit scale.
		/// </summary>
		[SerializeField]
		private Transform _modelParent;

		private StarbaseWeaponsView _weaponsView;

		private UILabel _timeLeft;
		private UISlider _switchingProgressBar;

		private GameObject _deactivatedTip;

		private GameObject _radarsBrokenIcon;
		private GameObject _cannonsBrokenIcon;

		/// <summary>
		/// Repair slider per cannon index, filled by SetCannonsRepairProgress; only indexes present
		/// here are updated each frame.
		/// </summary>
		private Dictionary<int, UISlider> _cannonsRepairProgresses = new Dictionary<int, UISlider>();

		private List<IObserver> _observers = new List<IObserver>();

		private IReadonlyStarbaseModel StarbaseModel
		{
			get
			{
				return BuildingModel as IReadonlyStarbaseModel;
			}
		}

		/// <summary>
		/// Set building model.
		/// </summary>
		protected override void SetBuildingModel()
		{
			// An existing model is released first. Its mounted cannons are destroyed immediately
			// so the pooled object goes back empty, and the view references are cleared so the new
			// instance's components are looked up again.
			if (_model != null)
			{
				if (_weaponsView != null)
				{
					// remove cannons first
					foreach (var weaponParent in _weaponsView.WeaponParents)
					{
						if (weaponParent.childCount > 0)
							UnityEngine.GameObject.DestroyImmediate(weaponParent.GetChild(0).gameObject);
					}
				}
				Pool.Instance.Push(_model);
				_model = null;
				_weaponsView = null;
			}

			// Depends on level and building type; it sets the slot count of the new instance and
			// caps how many cannons Show mounts.
			int weaponsCount = StarbaseBase.GetStarbaseWeaponsCountByLevel(Level, StarbaseModel.BuildingType);

            BasesConfig.BaseType baseType = BasesConfig.BaseType.NONE;

            // With no shown base the type stays NONE; an ALIEN base type also selects alien weapon
            // models in Show.
            if (BaseView2.ShownBase != null)
                baseType = BaseView2.ShownBase.Type;

            _model = CommonResourceContainer.CreateStarbaseInstance(weaponsCount, true, baseType, BuildingModel.BuildingType).GetComponent<BuildingView>();

			// get weapons view
			if (_weaponsView == null)
				_weaponsView = _model.GetComponent<StarbaseWeaponsView>();

			// Show broken wepons or existing weapons
			_weaponsView.Show(StarbaseModel.Cannons, StarbaseModel.ExistingCannonsCount, true, baseType == BasesConfig.BaseType.ALIEN);

			_model.transform.parent = _modelParent;
			_model.transform.localPosition = Vector3.zero;
			_model.transform.localRotation = Quaternion.identity;
			_model.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Update building info.
		/// (Due to possible change of model)
		/// </summary>
		public override void UpdateBuldingInfo()
		{
			base.UpdateBuldingInfo();
		}

		/// <summary>
		/// Place buildings from server to gameobjects in scene.
		/// </summary>
        protected override void DeserializeBuildingPosition()
        {
        }

		protected override void Init()
		{
			base.Init();

			SetStarbaseStatusIcons();
			SetCannonsRepairProgress();
		}

		protected override void Update()
		{
			if (!BaseModel.LoggedIn)
				return;

			base.Update();

			UpdateStarbaseStatusIcons();
			UpdateCannosRepairProgress();
		}

		private void SetStarbaseStatusIcons()
		{
			// Runs once, because the progress bar reference doubles as the marker that the
			// indicators already exist.
			if (_switchingProgressBar != null)
				return;

			GameObject indicators = BaseResourceContainer.Instance.GetStarbaseSwitchingProgress();
			indicators.transform.parent = this.transform;
			indicators.transform.localPosition = Vector3.zero;
			indicators.setLocalYPosition(0.7f);

			_timeLeft = indicators.recursiveChildByName("SwitchingTime").GetComponentInChildren<UILabel>();
			_deactivatedTip = indicators.recursiveChildByName("StarbaseDisabledTip");
			_radarsBrokenIcon = indicators.recursiveChildByName("RadarsBroken");
			_cannonsBrokenIcon = indicators.recursiveChildByName("CannonsBroken");

			_switchingProgressBar = indicators.GetComponentInChildren<UISlider>();

			UpdateStarbaseStatusIcons();
		}

		private void UpdateStarbaseStatusIcons()
		{
			// Throttled: nothing is refreshed until the interval has passed since the previous
			// refresh.
			if (_prevUpdateStatusIcons + _updateStatusIconsInterval > AppGlobalVariables.ServerTick)
				return;
			
			// All indicators are hidden when there is no starbase model or the shown player is
			// alien.
			if (StarbaseModel == null || BaseView2.ShownPlayer.IsAlien)
			{
				_radarsBrokenIcon.SetActive(false);
				_cannonsBrokenIcon.SetActive(false);
				_deactivatedTip.SetActive(false);
				_switchingProgressBar.gameObject.SetActive(false);
				return;
			}

			_radarsBrokenIcon.SetActive(StarbaseModel.WorkingRadarsCount == 0);
			_cannonsBrokenIcon.SetActive(StarbaseModel.WorkingCannonsCount == 0);
			_deactivatedTip.SetActive(! StarbaseModel.Switch.Enabled);
			
			// Example: start 1000, duration 4000 and tick 2000 give 1000 / 4000 = 0.25 on the bar.
			// Once the end time passes while still switching, neither branch runs and the bar
			// keeps its last state.
			if (StarbaseModel.Switch.Switching && StarbaseModel.Switch.SwitchingEndTime > AppUtils.serverTick)
			{
				_switchingProgressBar.gameObject.SetActive(true);

				_timeLeft.text = DateUtils.getTimeDate(
					(new DateTime()).Add(new TimeSpan((StarbaseModel.Switch.SwitchingEndTime - AppGlobalVariables.ServerTick) * TimeSpan.TicksPerMillisecond)));
				long diff = AppGlobalVariables.ServerTick - StarbaseModel.Switch.SwitchingStartTime;
				long max = StarbaseModel.Switch.SwitchingDuration;

				float val = Mathf.Clamp01(((float)diff) / ((float)max));

				_switchingProgressBar.sliderValue = val;
			}
			else if (!StarbaseModel.Switch.Switching)
			{
				_switchingProgressBar.gameObject.SetActive(false);
			}
		}

		private void SetCannonsRepairProgress()
		{
			if (StarbaseModel == null)
				return;

			// Adds a slider for each cannon index not yet in the dictionary, placed at the
			// matching slot; e.g. index 3 looks for WeaponSlot_03. A missing slot leaves the
			// slider at its default position.
			for (int i = 0; i < StarbaseModel.CannonsCount; ++i)
			{
				if (!_cannonsRepairProgresses.ContainsKey(i))
				{
					GameObject prog = BaseResourceContainer.Instance.GetCannonRepairProgress();

					prog.transform.parent = this.transform;
					prog.transform.localScale = Vector3.one;

					var weaponParent = gameObject.recursiveChildByName(string.Format("WeaponSlot_{0}", i.ToString("00")));

					if (weaponParent != null)
					{
						prog.transform.position = weaponParent.transform.position;
					}

					prog.transform.localRotation = Quaternion.identity;

					_cannonsRepairProgresses.Add(i, prog.GetComponentInChildren<UISlider>());
				}
			}
		}

		private void UpdateCannosRepairProgress()
		{
			foreach(int id in _cannonsRepairProgresses.Keys)
			{
				var cannon = StarbaseModel.GetCannonByIndex(id);
				// The slider stays visible while the cannon is repairing, but its value stops
				// changing after the repair end time.
				_cannonsRepairProgresses[id].gameObject.SetActive(cannon.repairing);

				if (!cannon.repairing || cannon.GetEndRepairingTime < AppUtils.serverTick)
				{
					continue;
				}

				// Elapsed fraction clamped to 0..1; e.g. start 0, end 8000 and now 2000 give 0.25.
				long diff = AppUtils.serverTick - cannon.GetStartRepairingTime;
				long max = cannon.GetEndRepairingTime - cannon.GetStartRepairingTime;

				float val = Mathf.Clamp01(((float)diff) / ((float)max));

				_cannonsRepairProgresses[id].sliderValue = val;
			}
		}
		#region IObservator
		public void AddObserver(IObserver observer)
		{
			// Duplicates are ignored, so each observer is notified at most once per call.
			if (_observers.Contains(observer))
				return;
			_observers.Add(observer);
		}

		public void RemoveObserver(IObserver observer)
		{
			_observers.Remove(observer);
		}

		public virtual void NotifyObservers()
		{
			// Iterating from the end lets an observer remove itself in UpdateData without another
			// being skipped.
			for (int i = _observers.Count - 1; i >= 0; i--)
			{
				_observers[i].UpdateData(this);
			}
		}

		public void StartBatchChange()
		{
			throw new NotSupportedException();
		}

		public void EndBatchChange()
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
