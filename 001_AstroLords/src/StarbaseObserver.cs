/*
 * Drives the starbase panel: the 3D model with its cannons, the hide/enable switching controls,
 * the damage tips, the statistics and the upgrade controls. OnEnable subscribes a once-a-second
 * OnUpdate, rebuilds the model and sets the upgrade buttons; OnDisable unsubscribes.
 * DataHasChanged resets and sets the button and tip states, refreshes the statistics, rebuilds the
 * model and runs one OnUpdate at once. OnUpdate reads two starbase sources: the player's base
 * model looked up by the data's BaseId, and BaseView2.ShownBase.Starbase. When their levels
 * differ, it asks HangarService to refresh.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Utilities;
using BaseLogic;
using UnityEngine;
using AstroLords.Domain.Missions.Result;
using AstroLords.Buildings.View;

public class StarbaseObserver : BaseRecursiveDataTypeObserverBehaviour<StarBaseInfo>
{
    [SerializeField] private GameObject _modelRoot;
	[SerializeField] private GameObject _currentModel;
    /// <summary>
    /// Indexed by cannon count during a rebuild, so it needs at least as many entries as there are
    /// existing cannons.
    /// </summary>
    [SerializeField] private Transform[] _cannonPositions;

	[SerializeField] private GameObject _hideButton;
	[SerializeField] private GameObject _accelHideButton;
	[SerializeField] private GameObject _enableButton;
	[SerializeField] private UILabel _timeLeft;
	[SerializeField] private UISlider _switchingProgressBar;
	[SerializeField] private UISprite _starbaseSprite;
	[SerializeField] private UILabel _switchingTitle;

	[SerializeField] private GameObject _radarsDamagedTip;
	[SerializeField] private GameObject _cannonsDamagedTip;
	[SerializeField] private GameObject _starbaseDiabledTip;

	[SerializeField] private GameObject _upgradeButton;
	[SerializeField] private GameObject _upgradeInProcessButton;
	[SerializeField] private UILabel _upgradeTimeLeft;
	[SerializeField] private UISlider _upgradeProgressBar;
	
	[SerializeField] private UILabel _HP;
	[SerializeField] private UILabel _cannons;
	[SerializeField] private UILabel _radars;
	[SerializeField] private UILabel _radarRadius;

	/// <summary>
	/// Holds the cannon instances from the last rebuild so the next rebuild can destroy them.
	/// </summary>
	private List<GameObject> _cannonModels = new List<GameObject>();

	public override void OnEnable()
    {
		// Removed in OnDisable, so the handler runs only while the panel is enabled.
		SingleTimer.Instance.OnceASecond += OnUpdate;

		base.OnEnable();

		CheckStarbaseModel();

		UpdateUpgradingButtons();
	}

	public override void OnDisable()
	{
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.OnDisable();
	}

	/// <summary>
	/// Requires GetData to be set, since it resolves the player's base by the data's BaseId.
	/// </summary>
	private IReadonlyStarbaseModel ShownStarbase
	{
		get
		{
			return BaseView2.ShownPlayer.GetBaseModel(GetData.BaseId).Starbase;
		}
	}

    protected override void DataHasChanged(string key, StarBaseInfo data)
    {
        base.DataHasChanged(key, data);
        if (data == null)
        {
            return;
        }

		// Every tip and the progress bar start hidden, so the code below only needs to turn on
		// what applies.
		_starbaseDiabledTip.SetActive(false);
		_radarsDamagedTip.SetActive(false);
		_cannonsDamagedTip.SetActive(false);
		_switchingProgressBar.gameObject.SetActive(false);

		if (data.switching)
		{
			_hideButton.SetActive(false);
			_enableButton.SetActive(false);
			_switchingProgressBar.gameObject.SetActive(true);
			_switchingTitle.text = AstroLordsLocalization.getValue("STARBASE_DISABLE_TITLE");

			// The accelerate button appears only while an enabled base is switching and has not
			// already been accelerated.
			_accelHideButton.SetActive(!data.accelerated && data.enabled);
		}
		else
		{
			_accelHideButton.SetActive(false);
			_switchingProgressBar.gameObject.SetActive(false);
			
			if (data.enabled)
			{
				_hideButton.SetActive(true);
				_enableButton.SetActive(false);
			}
			else
			{
				_hideButton.SetActive(false);
				_enableButton.SetActive(true);
				_starbaseDiabledTip.SetActive(true);
			}
		}

		// A single broken radar is enough to show the tip, so the loop stops at the first one.
		foreach (IReadonlyStarbaseRadarModel radar in data.radars)
		{
			if (radar.broken)
			{
				_radarsDamagedTip.SetActive(true);
				break;
			}
		}

		foreach (IReadonlyStarbaseCannonModel cannon in data.cannons)
		{
			if (cannon.broken)
			{
				_cannonsDamagedTip.SetActive(true);
				break;
			}
		}
		
		UpdateStatisticsInfo();

		CheckStarbaseModel();

		// Running OnUpdate at once fills the countdowns without waiting up to a second for the
		// timer.
		OnUpdate();
	}
	
	public void CheckStarbaseModel()
	{
		if (_currentModel != null)
		{
			Destroy(_currentModel);
		}

		// Walks backward so that RemoveAt does not shift entries not yet visited.
		for (int i = _cannonModels.Count - 1; i >= 0; i--)
		{
			if (_cannonModels[i] != null)
			{
				Destroy(_cannonModels[i]);
				_cannonModels.RemoveAt(i);
			}
		}

		int existingCannons = 0;
		foreach (StarbaseCannonModel starbaseCannon in BaseView2.ShownBase.Starbase.ExistingCannons)
		{
			GameObject weapon;
			// A broken cannon gets the destroyed-weapon model under _modelRoot. A working cannon
			// is created by its index and whether the base is alien. Either way, it is placed at
			// the next free position.
			if (starbaseCannon.broken)
			{
				weapon = CommonResourceContainer.CreateStarbaseDestroyedWeaponGameObject().gameObject;
				weapon.transform.parent = _modelRoot.transform;
				weapon.transform.position = _cannonPositions[existingCannons].position;
				_cannonModels.Add(weapon);
				++existingCannons;
			}
			else
			{
				BasesConfig.BaseType baseType = BaseView2.ShownBase.Type;
				weapon = CommonResourceContainer.CreateStarbaseWeapon(existingCannons, false, baseType == BasesConfig.BaseType.ALIEN).gameObject;
				weapon.transform.position = _cannonPositions[existingCannons].position;
				_cannonModels.Add(weapon);
				++existingCannons;
			}
		}

		// The body model and the sprite are both chosen by cannon count. For example, 3 cannons
		// give "starport_lvl3_ico".
		_currentModel = CommonResourceContainer.CreateStarbaseInstance(existingCannons, false, BaseView2.ShownBase.Type, EntityType.Starbase);
		_currentModel.transform.parent = _modelRoot.transform;
		_currentModel.transform.localRotation = Quaternion.identity;
		_starbaseSprite.spriteName = "starport_lvl" + existingCannons + "_ico";
		_starbaseSprite.MakePixelPerfect();
		NGUIUtils.ClampSpriteScaleRelatively(_starbaseSprite, 105f, 90f, false);
	}

	private void OnUpdate()
	{
		// Skipped while the scene is changing.
		if (Scene.IsSceneChanging)
		{
			return;
		}

		if (ShownStarbase == null)
		{
			return;
		}

		// The countdown runs only while the base is switching and its end time is still ahead.
		if (ShownStarbase.Switch.Switching && ShownStarbase.Switch.SwitchingEndTime > AppUtils.serverTick)
		{
			_timeLeft.text = (ShownStarbase.Switch.SwitchingEndTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);

			// Progress is elapsed time over total time, clamped to 0..1. For example, with start
			// 1000, end 1600 and now 1300, the value is 300/600 = 0.5.
			long currentTime = AppUtils.serverTick - ShownStarbase.Switch.SwitchingStartTime;
			long targetTime = ShownStarbase.Switch.SwitchingEndTime - ShownStarbase.Switch.SwitchingStartTime;
			_switchingProgressBar.sliderValue = Mathf.Clamp01((float) currentTime / targetTime);
		}

		IReadonlyStarbaseModel shownStarbase = BaseView2.ShownBase.Starbase;
		IReadonlyConveyorModel process = shownStarbase.CurrProcessConveyor;
		// Buttons are rebuilt only when the in-process button's visibility disagrees with whether
		// a process exists, that is, when an upgrade starts or ends.
		if (_upgradeInProcessButton.activeSelf != (process != null))
		{
			UpdateUpgradingButtons();
		}

		// When the two starbase sources report different levels, HangarService is asked to refresh
		// its starbase data.
		if (ShownStarbase.Level != shownStarbase.Level)
		{
			HangarService.Instance.UpdateMeliorsStarbaseModelFromNormalModel();
			HangarService.Instance.UpdateStabase();
		}

		if (process != null)
		{
			_upgradeTimeLeft.text = BaseView2.ShownBase.Starbase.CurrProcessConveyor.RemainingTime.ToDayHourMinutesSecondsString(3);
			_upgradeProgressBar.sliderValue = BaseView2.ShownBase.Starbase.CurrProcessConveyor.Progress;
		}
	}

	private void UpdateUpgradingButtons()
	{
		IReadonlyStarbaseModel model = BaseView2.ShownBase.Starbase;
		IReadonlyConveyorModel process = model.CurrProcessConveyor;
		_upgradeInProcessButton.SetActive(process != null);
		// Upgrading is offered only when no process is running and the level is below the
		// configured maximum.
		_upgradeButton.SetActive(process == null && model.Level < BuildingConfig.GetBuildingConfig(model.BuildingType).MaxLevel);
	}

	public void ShowUpgradeWindow()
	{
		// Opens only when the player has full control of the shown base.
		if (BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL)
		{
			UpgradeBuildingView.Show(BaseView2.ShownBase.Starbase.Id);
		}
	}

	private void UpdateStatisticsInfo()
	{
		int HPLimit = BaseView2.ShownBase.Starbase.HealthLimit;
		// Both sides come from HealthLimit; for example, a limit of 500 shows "500/500".
		_HP.text = string.Format("{0}/{1}", HPLimit, HPLimit);
		_cannons.text = string.Format("{0}/{1}", BaseView2.ShownBase.Starbase.WorkingCannonsCount, BaseView2.ShownBase.Starbase.ExistingCannonsCount);
		_radars.text = string.Format("{0}/{1}", BaseView2.ShownBase.Starbase.WorkingRadarsCount, BaseView2.ShownBase.Starbase.ExistingRadarsCount);
		_radarRadius.text = string.Format("{0}", BaseView2.ShownBase.Starbase.RadarRadius);
	}
}
