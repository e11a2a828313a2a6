/*
 * Represents one ship in a battle as a pooled Unity component. Init reads a server command's
 * fields (team, weapons, HP, shield, energy, position, drones, preset) into the ship's state.
 * After that, Update runs every frame: it regenerates energy, ticks effects, moves the ship along
 * its trajectory, plays the portal animation and places the transform. Other callers push absolute
 * HP and shield values, add or remove effects, report weapon use, and remove or respawn the ship.
 * Shoot sends a network command instead of acting locally. Init must run before any member that
 * uses the effect list, the drone list or the weapon manager, because Init is what creates them.
 */
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Battle;
using Battle.TrajectoryMath;
using AstroLords.Domain;
using System.Collections.Generic;
using Battle.Weapons;
using Battle.Effects;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Tutorial;

/// <summary>
/// Derives from PoolItemByName so that RemoveShip can hand the instance back to Pool and a later
/// Init can reuse it with fresh data.
/// </summary>
public class ShipBase : PoolItemByName
{
	[SerializeField]
	private ShipView _view;
	
	public event System.Action onExploded;

	private Transform _shipRootTransform;

	/// <summary>
	/// Logical position, set from the server or advanced by the trajectory; the transform's shown
	/// position differs from it only while a subspace animation is running.
	/// </summary>
	private Vector3 _serverShipPos;
	private long _lordId;
	private int _visualRadius;
	private int _currShieldHP;

	private bool _isEnabled;
	private bool _isVisible;
	private bool _isMoving;
	private bool _isDestoyed;
	private string _shipName;
	/// <summary>
	/// Holds the text between the first and last '-' of the processed ship name, or empty when
	/// there are fewer than two separators.
	/// </summary>
	private string _playerNameCutFromShipName;

    public ShipType Type = ShipType.SCOUT;
	public ShipType TypeOnServer { get; private set; }
	public float _maxEnergy = 100.0f;
	private float _energy = 100.0f;
	private int _maxShieldHP = 100;
	private int _maxShieldSize = 100;
	private int _currHP = 100;
	private int _maxHP = 100;
	private int _hpOverlimit = 100;
	private int _shipSize = 100;
	private int _id = -1;
	private WeaponManager _weaponManager;
	private AppGlobalConstants.UserTeam _userTeam;
	
	private Trajectory _moveTrajectory;
	
	private Vector3 _previousPosition;
	private int _lordLevel;
	public int FragsCount = 0;
	
	private List<EffectOnShip> _effects;

	private bool _inited;
	private Vector3 _initialScale;

	private bool _canBeRespawned;
	private List<long> _droneIds;
	private int _maxDrones;

	private long _unlimEnergyEndTime;
	private long _invulnerabilityEndTime;

	public static event System.Action<EntityType> OnShipShootSent; 

	public void SetShipTypeOnServer(ShipType typeOnServer)
	{
		TypeOnServer = typeOnServer;
	}

	public ShipView View
	{
		get { return _view; }
	}

	public long LordId 
	{
		get {
		    return _lordId;
		}
	}

	public float MaxEnergy 
	{
		get
		{
			return _maxEnergy;
		}
	}

	public long InvulnerabilityToEffectsDuration { get; private set; }

	public int MaxShieldHP
	{
		get
		{
			return _maxShieldHP;
		}
	}
	public int CurrShieldHP
	{
		get
		{
			return _currShieldHP;
		}
		private set
		{
			_currShieldHP = value;
			// Shield visual size is scaled by the remaining fraction; for example 50 of 100 shield
			// HP with shieldSize 80 gives 0.5 * 80 = 40.
			_view.SetShieldSize((int)((float)_currShieldHP / (float)_maxShieldHP * _maxShieldSize));
		}
	}
	/// <summary>
	/// Takes the resulting shield value, not a delta; healing and damage both just assign it and
	/// resize the shield view.
	/// </summary>
	public void HealShield(int HPAfterHealing)
	{
		CurrShieldHP = HPAfterHealing;
	}
	public void DamageShield(int HPAfterDamage)
	{
		CurrShieldHP = HPAfterDamage;
	}
	public bool ShieldIsFull
	{
		get
		{
			// Exact equality, so any value above the maximum also reports not full.
			return _currShieldHP == _maxShieldHP;
		}
	}

	public int CurrHP
	{
		get
		{
			return _currHP;
		}
		private set
		{
			_currHP = value;
			_view.SetHP(_currHP);
		}
	}
	public int MaxHP
	{
		get
		{
			return _maxHP;
		}
	}

	/// <summary>
	/// As with the shield, these receive the absolute HP after the change and forward it to the
	/// view.
	/// </summary>
	public void HealHP(int HPAfterHealing)
	{
		CurrHP = HPAfterHealing;
	}
	public void DamageHP(int HPAfterDamage)
	{
		CurrHP = HPAfterDamage;
	}

	public int ShipSize
	{
		get {return _shipSize; }
	}

	public bool IsMoving
	{
		get
		{
			return _isMoving;
		}
	}

	public string ShipPreset
	{
		get;
		private set;
	}

	public int LordLevel
	{
		get
		{
			return _lordLevel;
		}
	}

	public string UserNameOfShip
	{
		get
		{
			return _shipName;
		}
	}

	public string PlayerName
	{
		get
		{
			return _playerNameCutFromShipName;
		}
	}

	public string ShownShipName
	{
		get
		{
			return LocalizeShipNameIfNeeded(_shipName, ShipPreset);
		}
	}

	/// <summary>
	/// A non-empty preset wins: its name is used as the localization key and the ship name is
	/// ignored.
	/// </summary>
	public static string LocalizeShipNameIfNeeded(string shipName, string shipPresetName)
	{
		if (!string.IsNullOrEmpty(shipPresetName))
		{
			return AstroLordsLocalization.getValue(shipPresetName);
		}
		else
		{
			return shipName;
		}
	}

	/// <summary>
	/// Falls back to the full processed ship name when no bracketed part was cut out.
	/// </summary>
	public string UserNameWithoutGeneral
	{
		get
		{
			if (!string.IsNullOrEmpty(_playerNameCutFromShipName))
				return _playerNameCutFromShipName;

			return _shipName;
		}
	}

	public int Id
	{
		get
		{
			return _id;
		}
	}
	
	public float Energy
	{
		get
		{
			return _energy;
		}
		private set
		{
			// Every write through this setter is clamped to 0.._maxEnergy; for example, with max
			// 100, setting 130 stores 100 and setting -5 stores 0.
			_energy = Mathf.Clamp(value,0.0f,_maxEnergy);
		}
	}

	/// <summary>
	/// Throws until Init has created the manager, so callers before Init get an exception rather
	/// than null.
	/// </summary>
	public WeaponManager WeaponManager
	{
		get
		{
			if (_weaponManager == null)
				throw new System.InvalidOperationException("weaponManager has not been initialized yet");

			return _weaponManager;
		}
	}

	public AppGlobalConstants.UserTeam UserTeam
	{
		get
		{
			return _userTeam;
		}
		// Besides storing the team, swaps the outer shield material to the team colour; a view
		// without an outer shield is left alone.
		set
		{
			_userTeam = value;
			if (_userTeam == AppGlobalConstants.UserTeam.Beta && _view.OuterShield != null)
				_view.OuterShield.sharedMaterial = BattleResourceContainer.Instance.RedTeamShieldOuter;
			if (_userTeam == AppGlobalConstants.UserTeam.Alpha && _view.OuterShield != null)
				_view.OuterShield.sharedMaterial = BattleResourceContainer.Instance.BlueTeamShieldOuter;
		}
	}

	public Vector3 Position 
	{
		get
		{
			return _serverShipPos;
		}
	}

	/// <summary>
	/// Walks backwards so that RemoveAt does not shift unvisited items. It drops every negative
	/// effect, then adds a Dispel effect lasting until endTime.
	/// </summary>
	public void OnDispelUsed(long endTime)
	{
		for (int i = _effects.Count - 1; i >= 0; i--)
		{
			if (_effects[i].IsNegative)
				RemoveEffect(i);
		}

		AddEffect(Battle.BattleEvents.EventAddEffect.CreateEffect(this, EffectType.Dispel, endTime));
	}

	public List<GameObject> GetEffectViews()
	{
		List<GameObject> result = new List<GameObject>();
		foreach (var effect in _effects)
		{
			if (effect.ViewGameObject != null)
				result.Add(effect.ViewGameObject);
		}
		return result;
	}

	/// <summary>
	/// Stops any effects left from a previous use of this pooled instance before creating the new
	/// list and resetting the view.
	/// </summary>
	private void InitEffects()
	{
		DestroyEffects();
		_effects = new List<EffectOnShip>();
		_view.Init();
	}

	/// <summary>
	/// Iterates backwards so removals are safe. Ended effects are stopped and removed. When a
	/// RetreatEffect ends, the loss screen is shown for the controlled ship and the remaining
	/// effects are skipped for this frame.
	/// </summary>
	private void UpdateEffects()
	{
		for (int i = _effects.Count - 1; i >= 0; i--)
		{
			_effects[i].Update();
			if (_effects[i].Ended)
			{
				bool isRetreatEffect = _effects[i] is RetreatEffect;
				_effects[i].Stop();
				_effects.RemoveAt(i);

				if (isRetreatEffect)
				{
					if (IsCurrent && BattleGUI.Instance != null)
						BattleGUI.Instance.OnPlayerLoose();
					return;
				}
			}
		}
	}

	private void DestroyEffects()
	{
		// The effect list is null before the first Init, so there is nothing to stop.
		if (_effects == null)
			return;
		for (int i = _effects.Count - 1; i >= 0; i--)
		{
			RemoveEffect(i);
		}
	}

	/// <summary>
	/// At most one Invisibility effect is kept, so an existing one is stopped and removed before
	/// the new one starts. Other effect types can stack.
	/// </summary>
	public void AddEffect(EffectOnShip effect)
	{
		if (effect is Invisibility)
		{
			if (HasEffect(EffectType.Invisibility))
			{
				EffectOnShip invisEffect = null;
				foreach (var eff in _effects)
				{
					if (eff is Invisibility)
					{
						invisEffect = eff;
						break;
					}
				}

				invisEffect.Stop();
				_effects.Remove(invisEffect);
			}
		}

		_effects.Add(effect);
		effect.Start();
	}

	/// <summary>
	/// Removes every effect of the given type, not just the first one.
	/// </summary>
	public void RemoveEffect(EffectType effectType)
	{
		for (int i = _effects.Count - 1; i >= 0; i--)
		{
			if (_effects[i].EffectType == effectType)
				RemoveEffect(i);
		}
	}
	/// <summary>
	/// Index overload; callers pass indices from backward loops or IndexOf, so the index must be
	/// valid.
	/// </summary>
	private void RemoveEffect(int i)
	{
		_effects[i].Stop();
		_effects.RemoveAt(i);
	}

	public Invisibility InvisibilityEffect
	{
		get
		{
			foreach(Effect effect in _effects)
			{
				if (effect is Invisibility)
					return effect as Invisibility;
			}
			
			return null;
		}
	}
	
	public bool HasEffect(EffectType effectType)
	{
		return GetEffect(effectType) != null;;
	}
	
	/// <summary>
	/// Returns the first effect of the type in insertion order, or null.
	/// </summary>
	public EffectOnShip GetEffect(EffectType effectType)
	{
		for(int i = 0; i < _effects.Count; i++)
		{
			if (_effects[i].EffectType == effectType)
				return _effects[i];
		}
		
		return null;
	}
	
	public bool IsDestroyed 
	{
		get {
		    return _isDestoyed;
		}
	}

	public bool CanBeRespawned
	{
		get { return _canBeRespawned; }
	}

	public bool IsCurrent { get; private set; }
	
	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}
		set
		{
			_isEnabled = value;
		}
	}
	
	public bool IsVisible
	{
		get
		{
			return _isVisible;
		} set {
			
			if (_isVisible == value)
				return;
			
			_view.IsVisible = _isVisible = value;
			
			BattleGUIView.Instance.OnShipVisibleChanged();
		}
	}

	public bool OnOurTeam
	{
		get
		{
			return this.UserTeam == BattleInstance.Instance.shipManager.PlayerTeam;
		}
	}

	public long InitiatorShipId { get; private set; }

	/// <summary>
	/// Resets the ship from a server command. Required keys are read directly, and optional keys
	/// fall back to the defaults set below. An unknown team string throws before most fields are
	/// touched.
	/// </summary>
	public virtual void Init(CommandData data)
	{
		_isEnabled = true;
		_isDestoyed = false;
		_isVisible = true;
		_isMoving = true;
		FragsCount = 0;
		_invulnerabilityEndTime = 0;

		string team = data.GetString("team");
		// Cancels any portal animation left from an earlier life of this instance.
		_enterPortalRemainingDuration = -1;

		switch ( team ) {
		    case "blue":
				UserTeam = AppGlobalConstants.UserTeam.Alpha;
				break;
		    case "red":
				UserTeam = AppGlobalConstants.UserTeam.Beta;
				break;
		    default: 
				throw new System.ArgumentException("team");
		}
		
		_weaponManager = new WeaponManager(data.GetArray("devices"));
		

		_id = data.GetInt("id");
		// A ship is current when its server id matches the id of the ship the local player
		// controls.
		IsCurrent = (_id == ShipManager.ControlledShipId);

		// Example: "[ab]pilot" becomes "[AB]PILOT" and then "-AB-PILOT". The first '-' is at 0 and
		// the last at 3, so Substring(1, 2) gives "AB".
		_shipName = data.GetString("username").ToUpper();
		_shipName = _shipName.Replace('[', '-');
		_shipName = _shipName.Replace(']', '-');
		int firstSeparatorPos = _shipName.IndexOf('-');
		int lastSeparatorPos = _shipName.LastIndexOf('-');
		_playerNameCutFromShipName = (firstSeparatorPos == -1 || lastSeparatorPos == -1 || firstSeparatorPos == lastSeparatorPos) ?
			string.Empty :
			_shipName.Substring(firstSeparatorPos + 1, lastSeparatorPos - 1 - firstSeparatorPos);
		ShipPreset = data.ContainsKey("preset") ? data.GetString("preset") : string.Empty;

		//max overlimmit value
		_hpOverlimit = data.GetInt("minibotOverlimit");
		_maxHP = data.GetInt("maxHp");
		CurrHP = data.GetInt("hp");
		_maxShieldSize = data.GetInt("shieldSize");
		_maxShieldHP = data.GetInt("shield");
		// Without a current value the shield starts full; this must come after reading the
		// maximum.
		if (data.ContainsKey("currShield"))
		{
			CurrShieldHP = data.GetInt("currShield");
		}
		else
		{
			CurrShieldHP = _maxShieldHP;
		}
		if (data.ContainsKey("invulnerabilityToEffectsDuration"))
		{
			InvulnerabilityToEffectsDuration = data.GetLong("invulnerabilityToEffectsDuration");
		}
		else
		{
			// Default duration when the server omits the value.
			InvulnerabilityToEffectsDuration = 5000;
		}
		_shipSize = data.GetInt("radius");
		SetPosition(data.GetVector2("position"));

		if (data.ContainsKey("level"))
			_lordLevel = data.GetInt("level");
		else
			_lordLevel = -1;

		_maxEnergy = data.GetFloat("energy");
		if (data.ContainsKey("currentEnergy"))
		{
			// The current energy is read as an integer, while the maximum is read as a float.
			_energy = data.GetInt("currentEnergy");
		}
		else
		{
			_energy = _maxEnergy;
		}
		
		// Awake disabled the component; enabling it here lets Update start running only after the
		// data is loaded.
		enabled = true;
		
		// A lord id is kept only for the controlled ship; every other ship keeps -1.
		_lordId = -1;
		if (Id == ShipManager.ControlledShipId)
		{
			if (data.ContainsKey("autoPilot"))
			{
				AutopilotController.AutopilotOn = data.GetBool("autoPilot");
			}
			else
			{
				AutopilotController.AutopilotOn = false;
			}

			// Autopilot state is global, so only the controlled ship's data sets it, and the GUI
			// is refreshed to match.
			BattleGUIView.UpdateAutoPilotView();

			if (data.ContainsKey("lordId"))
				_lordId = data.GetLong("lordId");
		}
		
		InitEffects();
		
		// -1 marks a ship with no initiator.
		if (data.ContainsKey("initiatorShipId"))
		{
			InitiatorShipId = data.GetLong("initiatorShipId");
		}
		else
		{
			InitiatorShipId = -1;
		}

		int drones = 0;
		if (data.ContainsKey("maxDronesCount"))
			drones = data.GetInt("maxDronesCount");
		InitDronesControll(drones);
		
		if (data.ContainsKey("visualRadius"))
			_visualRadius = data.GetInt("visualRadius");
		else
			_visualRadius = -1;
		
		// -1 means the key was missing, and the view keeps its own radius.
		if (_visualRadius != -1)
			View.SetVisualRadius(_visualRadius);
		
		View.Show();
		transform.localRotation = Quaternion.identity;
		
		// Captures the prefab scale only on the first Init, so reusing the instance from the pool
		// does not multiply the scale again.
		InitIfNeeded();
		
		// Example: initial scale 1, radius 30 and a preset visualization scale of 0.5 give a local
		// scale of 15. Starbases ignore the radius and use 1.
		float scale = this._shipSize;
		if (IsStarbase(Type))
		{
			scale = 1.0f;
		}
		if (!string.IsNullOrEmpty(ShipPreset))
		{
			float customScale = 1.0f;
			BotPresetVisualization visualization = BattleVisualizationConfig.Instance.GetBotPresetVisualization(ShipPreset);
			if (visualization != null)
				customScale = visualization.Scale;

			this.transform.localScale = _initialScale * customScale * scale;
		}
		else
		{
			this.transform.localScale = _initialScale * scale;
		}

		// The invulnerability effect is added on the next frame rather than immediately.
		if (data.ContainsKey("immortalTime"))
		{
			var endImmortality = data.GetLong("immortalTime");

			MonoBehaviourInstance.ExecuteAtNextFrame(() =>
			{
				AddEffect(new StartInvulnerabilityEffect(this, endImmortality));
			});
		}

		// The tutorial component is added once and then reused on later Inits of the same object.
		// Drones never get one.
		if (!IsDrone(Type))
		{
			TutorialShipShowableControl tipHelper = gameObject.GetComponent<TutorialShipShowableControl>();
			if (tipHelper == null)
				tipHelper = gameObject.AddComponent<TutorialShipShowableControl>();
			tipHelper.ShownByDefault = true;
		}
	}

	private void InitIfNeeded()
	{
		if (_inited)
			return;
		
		_inited = true;
		_initialScale = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
	}
	
	/// <summary>
	/// Caches the root transform and keeps the component disabled until Init.
	/// </summary>
	protected virtual void Awake()
	{
		_shipRootTransform = this.transform;
		
		enabled = false;
		IsCurrent = false;
	}

	void Start()
	{
		Energy = _energy;
	}

	/// <summary>
	/// Order within each frame: energy, effects, trajectory, teleport log, portal animation, then
	/// shown position. A destroyed ship skips all of it.
	/// </summary>
	void Update()
	{
		if (_isDestoyed)
		{
			return;
		}

		// Example: a restore speed of 10 and deltaTime 0.1 add 1 energy. The Energy setter then
		// clamps the total to the maximum.
		float newEnergy = Energy;
		if (Energy < _maxEnergy)
			newEnergy += Time.deltaTime * BattleConfig.Instance.EnergyRestoreSpeed;
		Energy = newEnergy;
		
		UpdateEffects();
		
		if (_isMoving && _moveTrajectory != null)
		{
			// When the trajectory has ended and its smoothed position has caught up, the ship
			// snaps to the end point. SetPosition also clears the trajectory and the moving flag.
			if ((_moveTrajectory.IsFinishedMoving())&&!(_moveTrajectory.SmoothPosNotEqualsRealPos))
			{
				SetPosition(_moveTrajectory.EndPosition);
			}
			else
			{
				// Advances the smoothed position from the current one. A NaN result is retried
				// once and then logged.
				Vector3 sd = _moveTrajectory.UpdateShipPositionSmoothly(_serverShipPos);
				if (float.IsNaN(sd.x))
				{
					sd = _moveTrajectory.UpdateShipPositionSmoothly(_serverShipPos);
					Debug.LogError("hi2");
				}
				
				this._serverShipPos = sd;	
				
				UpdateShownPosition();
			}
		}

		// Logs only for the controlled ship, only when network logging is on, and only for jumps
		// over 100 units within a single frame.
		float distanceBetweenPrevAndCurrentPoints = Vector3.Distance(_previousPosition, Position);
		if (AppGlobalVariables.LoggingNetworkEnabled
			&& BattleInstance.Instance != null
			&& BattleInstance.Instance.shipManager != null
			&& distanceBetweenPrevAndCurrentPoints > 100
			&& this == BattleInstance.Instance.shipManager.CurrentShip)
		{
			Debug.Log("Teleportation!! Prev: " + _previousPosition + ", curr: " + Position + "; dist: " + distanceBetweenPrevAndCurrentPoints);
		}

		_previousPosition = _serverShipPos;

		UpdateEnteringPortal();

		UpdateShownPosition();
	}

	/// <summary>
	/// During the portal animation the shown position is offset from the logical one. Entering:
	/// start (0,0,0), end (10,0,0) and halfway gives +5. Exiting: the offset runs from start minus
	/// end up to zero.
	/// </summary>
	private void UpdateShownPosition()
	{
		var shownPos = _serverShipPos;
		if (SubspaceEffectInProgress)
		{
			if (_enterOrExistPortal)
			{
				shownPos += _currPortalPos - _portalStart;
			}
			else
			{
				shownPos += _currPortalPos - _portalEnd;
			}
		}
		_shipRootTransform.position = shownPos;
	}

	/// <summary>
	/// Fixing a position ends any movement: the trajectory is dropped and the view's move animation
	/// stops.
	/// </summary>
	public void SetPosition(Vector3 inPosition)
	{
		_isMoving = false;
		_moveTrajectory = null;
		
		if (float.IsNaN(inPosition.x))
		{
			Debug.LogError("hi1");
		}
		
		_serverShipPos = inPosition;
		UpdateShownPosition();
		
		_view.StopMoving();
	}
	
	/// <summary>
	/// Ignored for destroyed ships. The view turns to the angle only if the trajectory still has
	/// distance left.
	/// </summary>
	public virtual void Move(Trajectory trajectory, int angle)
	{
		if (_isDestoyed)
		{
			Debug.LogError("Ship is already destroyed!");
			return;
		}
		
		_isMoving = true;
		_moveTrajectory = trajectory;
		if (!trajectory.IsFinishedMoving())
		{
			_view.PrepareToMove(angle);			
		}
	}
	
	/// <summary>
	/// Detaches this ship from every ship's drone list before tearing it down. A ship that cannot
	/// respawn goes back to the pool, and a respawnable one is only deactivated, so Respawn can
	/// reuse it.
	/// </summary>
	public virtual void RemoveShip(bool canBeRespawned, bool showExplosion)
	{
		foreach (var ship in BattleInstance.Instance.shipManager.ShipsDeadAndAlive)
			ship.RemoveDrone(Id);

		_canBeRespawned = canBeRespawned;
		
		DestroyEffects();
		_isDestoyed = true;
		_view.Hide(true);

		if (showExplosion)
		{
			// Bosses shown on the minimap get a big explosion, drones a small one, and everything
			// else a medium one.
			BattleResourceContainer.ExplosionSize size = BattleResourceContainer.ExplosionSize.Medium;
			if (ShipModel.IsBossOnMinimap(Type))
				size = BattleResourceContainer.ExplosionSize.Big;
			else if (IsDrone(Type))
				size = BattleResourceContainer.ExplosionSize.Small;
			var destroyEffect = BattleResourceContainer.Instance.GetDestoryShipEffect(size);
			destroyEffect.transform.position = _shipRootTransform.position;
		}

		if (!canBeRespawned)
		{
			Pool.Instance.Push(this);
		}
		else
		{
			gameObject.SetActive(false);
		}

		if (this.onExploded != null)
			onExploded();

		BattleInstance.Instance.shipManager.UpdateShipsAlive();
	}

	/// <summary>
	/// Valid only for a ship that is both destroyed and removed with respawn allowed. The shield
	/// always refills to its maximum, while HP comes from the caller.
	/// </summary>
	public void Respawn(Vector2 pos, int hp)
	{
		if (!_canBeRespawned || !_isDestoyed)
		{
			Debug.LogError("Ship can't be respawned");
			return;
		}

		_isDestoyed = false;
		_canBeRespawned = false;
		gameObject.SetActive(true);
		_view.OnRespawned(); 
		SetPosition(pos);
		HealHP(hp);
		HealShield(_maxShieldHP);
		PoolItem tpEffect = BattleResourceContainer.Instance.CreateTeleportEffectView();
		tpEffect.transform.position = _serverShipPos;
		if (IsCurrent && BattleGUI.Instance != null)
		{
			BattleGUI.Instance.currentShipGui.ActivateShipGui();
		}

		View.Show();

		BattleInstance.Instance.shipManager.UpdateShipsAlive();
	}

	/// <summary>
	/// Returns false when the client is not awake, or when a draggable weapon is fired with zero
	/// power. Otherwise it sends the shot with the current ship's lord id and returns true. A
	/// manual shot by the controlled ship turns autopilot and auto-shooting off.
	/// </summary>
	public bool Shoot(int slotIndex, int angle, int power)
	{
		if (!BattleClient.Awaken)
			return false;
		
		EntityType type = _weaponManager[slotIndex].Type;
		if (ShellConfig.WeaponShootingIsDraggable(type) && power == 0)
		{
			return false;
		}

		if (IsCurrent && AutopilotController.AutopilotOn)
		{
			AutopilotController.OnAutopilotEnabledResponse(false);
			AutopilotController.OnAutoShootingEnabledResponse(false);
		}

		if (OnShipShootSent != null)
			OnShipShootSent(type);

		NetworkCommandsProcessor.Instance.SendShoot
			(AppGlobalVariables.ServerTick, slotIndex, angle, power,
			BattleInstance.Instance.shipManager.CurrentShip.LordId);

		BattleClient.Instance.SaveLastActionTime();

		// Move-type commands do not play the shooting preparation.
		if (type != EntityType.Move)
			View.StartPreparingToShoot();
		
		return true;
	}

	/// <summary>
	/// Cooldowns and button feedback are tracked only for the controlled ship.
	/// </summary>
	private void StartCooldown(int slotInd, long time)
	{
		if (IsCurrent)
		{
			_weaponManager[slotInd].StartCooldown(time);
			ShipControllingGUI.OnShootPressedSuccess(slotInd);
		}
	}

	public virtual void PrepareToMove(int angle)
	{
		_view.RotateShip(angle);
	}

	/// <summary>
	/// Handles a weapon use reported back for this ship. Energy is subtracted only for the
	/// controlled ship and only when energy is not unlimited. Any weapon outside the Basic sector
	/// breaks invisibility.
	/// </summary>
	public virtual void OnWeaponUsed(int id, bool subtractEnergy, bool subtractAmmo, bool startCooldown)
	{
		if (WeaponManager == null)
			return;

		View.StopPreparingToShoot();
		
		Weapon wp = WeaponManager.GetWeapon(id);
		if (wp == null)
			return;

		if (ShipManager.ControlledShipId == _id)
		{
			if (subtractEnergy && !EnegryIsUnlim)
				Energy -= wp.EnergyCost;
		}
	
		if (startCooldown)
			StartCooldown(wp.SlotIndex, AppGlobalVariables.ServerTick);

		if (subtractAmmo)
			wp.SubtractAmmo(-1);

		if (_view != null)
		{
			_view.HideGun();
		}
		
		if (ShellConfig.GetShellSector(wp.Type) != WeaponSector.Basic)
		{
			Invisibility inv = InvisibilityEffect;
			if (inv != null)
			{
				RemoveEffect(_effects.IndexOf(inv));
			}
		}
	}

	/// <summary>
	/// Logs and does nothing when the ship has no weapon for that shell type.
	/// </summary>
	public void SubtractAmmo(EntityType shellType, int count)
	{
		var wp = WeaponManager.GetWeapon(shellType);
		if (wp == null)
		{
			Debug.Log("hi");
			return;
		}
		wp.SubtractAmmo(count);
	}

	/// <summary>
	/// Subtracts one shot's worth of rounds for that shell type.
	/// </summary>
	public void SubtractAmmo(EntityType shellType)
	{
		var wp = WeaponManager.GetWeapon(shellType);
		wp.SubtractAmmo(wp.RoundsPerShot);
	}

	public void OnWeaponUsed(int id)
	{
		OnWeaponUsed(id, true, true, true);
	}

	public virtual void OnWeaponUsed(EntityType type)
	{
		Weapon wp = WeaponManager.GetWeapon(type);
		OnWeaponUsed(wp.Id);
	}

	/// <summary>
	/// Checks in a fixed order: the tutorial must show the slot, then special conditions, cooldown
	/// and energy. The first failing check returns false.
	/// </summary>
	public bool CanUseWeapon(int slotInd)
	{
		if (_weaponManager[slotInd] != null && !TutorialHideableButtonsModel.ShowableShown("WEAPON_SLOT_" + Entity.EntityTypeToName(_weaponManager[slotInd].Type)))
		return false;

		if (!CanUseWeaponBySpecialConditions(slotInd))
			return false;

		if (!CanUseWeaponByCooldown(slotInd))
			return false;

		if (!CanUseWeaponByEnergy(slotInd))
			return false;

		return true;
	}

	/// <summary>
	/// Unlimited energy passes regardless of the current amount.
	/// </summary>
	public bool CanUseWeaponByEnergy(int slotInd)
	{
		return _energy >= _weaponManager[slotInd].EnergyCost || this.EnegryIsUnlim;
	}
	public bool CanUseWeaponByCooldown(int slotInd)
	{
		// Strictly less than the current tick, so a weapon whose cooldown ends on this tick is
		// still blocked.
		return _weaponManager[slotInd].CooldownEnd < AppGlobalVariables.ServerTick;
	}
	public bool CanUseWeaponBySpecialConditions(int slotInd)
	{
		if (_weaponManager == null || _weaponManager[slotInd] == null)
			return false;

		return ShellConfig.CanUseWeaponBySpecialConditions(this, _weaponManager[slotInd].Type);
	}

	public void RestoreShield()
	{
		if (_isDestoyed)
		{
			Debug.LogWarning("Ship is already destroyed!");
			return;
		}

		_view.OnShieldReload();
		CurrShieldHP = _maxShieldHP;
	}

	/// <summary>
	/// Teleport is split in two steps: part 1 only takes energy, and part 2 later takes the portal
	/// shell's ammo and starts its cooldown.
	/// </summary>
	public bool TeleportUsingInProgress { get; private set; } //portal shell was cast but teleport earth shell wasn't used

	public void OnPortalWeaponUsedPart1(int id)
	{
		OnWeaponUsed(id, true, false, false);
		TeleportUsingInProgress = true;
	}

	public void OnTeleportWeaponUsedPart2()
	{
		Weapon wp = WeaponManager.GetWeapon(EntityType.ShipPortalShell);
		OnWeaponUsed(wp.Id, false, true, true);
		TeleportUsingInProgress = false;
	}

	private void InitDronesControll(int maxDrones)
	{
		_maxDrones = maxDrones;
		_droneIds = new List<long>();
	}

	/// <summary>
	/// Duplicate ids are ignored. Each new drone consumes one round of the shell that launches that
	/// drone type.
	/// </summary>
	public void AddDrone(long id, ShipType drone)
	{
		if (_droneIds.Contains(id))
			return;
		
		_droneIds.Add(id);
		EntityType parentShell = ShellConfig.GetDronesParentShell(drone);

		SubtractAmmo(parentShell, 1);
	}

	public void RemoveDrone(long id)
	{
		_droneIds.Remove(id);
	}

	/// <summary>
	/// Two limits apply. Total capacity: with max 3 and 3 drones, 3 &lt; 3 + 1, so false. Per type:
	/// with RoundsPerShot 2 and 2 live drones of that type, 2 + 1 &gt; 2, so false.
	/// </summary>
	public bool CanShootDrone(EntityType droneShell)
	{
		Weapon wp = WeaponManager.GetWeapon(droneShell);

		int ammoReq = 1;

		if (_maxDrones < _droneIds.Count + ammoReq)
			return false;

		ShipType dronType = ShellConfig.GetShellsDrone(droneShell);
		if (dronType == ShipType.NONE)
			Debug.LogError("CanShootDrone");
		int sameTypeCounter = 0;
		foreach (var droneId in _droneIds)
		{
			if (BattleInstance.Instance != null && BattleInstance.Instance.shipManager != null)
			{
				// Drone types are looked up through the ship manager, including dead ships; ids
				// with no ship found are not counted.
				var drone = BattleInstance.Instance.shipManager.GetShip(droneId, true);
				if (drone != null && drone.Type == dronType)
					sameTypeCounter++;
			}
		}

		if (sameTypeCounter + ammoReq> wp.RoundsPerShot)
			return false;

		return true;
	}
	public void StartUnlimEnergy(long endTime)
	{
		_unlimEnergyEndTime = endTime;
	}

	/// <summary>
	/// Inclusive: energy stays unlimited through the end tick itself.
	/// </summary>
	public bool EnegryIsUnlim 
	{
		get
		{
			return _unlimEnergyEndTime >= AppGlobalVariables.ServerTick;
		}
	}

	public void StartInvulnerability(long endTime)
	{
		_invulnerabilityEndTime = endTime;
	}

	public bool IsInvulnerable
	{
		get
		{
			// Inclusive of the end tick, like unlimited energy.
			return _invulnerabilityEndTime >= AppGlobalVariables.ServerTick;
		}
	}

	public static bool IsDrone(ShipType type)
	{
		return
		type == ShipType.CRAZY_DRONE ||
		type == ShipType.HEALING_DRONE ||
		type == ShipType.MOMENTAL_LASER_DRONE ||
		type == ShipType.SHIELD_DAMAGE_DRONE ||
		type == ShipType.SHIELD_HEALING_DRONE ||
		type == ShipType.HEALTH_DAMAGE_LASER_DRONE ||
		type == ShipType.WORM_LASER_DRONE;
	}

	
	public static bool IsStarbase(ShipType type)
	{
		return type == ShipType.STARBASE || type == ShipType.ALIEN_STARBASE;
	}

	public static bool IsBoss(ShipType type)
	{
		return (type == ShipType.BOSS_FIRST
		    || type == ShipType.BOSS_SECOND
		    || type == ShipType.BOSS_THIRD);
	}

	public static bool IsAlien(ShipType type)
	{
		return (type == ShipType.ALIEN_ATLANTIS
			|| type == ShipType.ALIEN_BATTLESHIP
			|| type == ShipType.ALIEN_CRUISER
			|| type == ShipType.ALIEN_DESTROYER
			|| type == ShipType.ALIEN_FRIGATE
			|| type == ShipType.ALIEN_SCOUT
			|| type == ShipType.ALIEN_STARBASE
			|| type == ShipType.ALIEN_TITAN
		);
	}

	public bool DispelExists { get; private set; }
	public void SetDispelIndicatorVisible(bool visible)
	{
		DispelExists = visible;
	}

	public bool IsRetreating { get; private set; }
	public long RetreatEndTime { get; private set; }
	public void StartRetreat(long endTime)
	{
		IsRetreating = true;
		RetreatEndTime = endTime;
	}
	public void EndRetreat()
	{
		IsRetreating = false;
	}

	public const float EnterSubspaceDuration = 0.5f;

	/// <summary>
	/// The remaining duration is -1 when idle and counts down from EnterSubspaceDuration while the
	/// animation plays.
	/// </summary>
	public bool SubspaceEffectInProgress { get { return _enterPortalRemainingDuration > 0; } }

	/// <summary>
	/// Hides the view, freezes the ship at its logical position and shrinks it to zero. It turns to
	/// face across the portal path. When the countdown ends, the ship is removed without respawn.
	/// </summary>
	public void ShowEnterSubspaceAnimation(Vector3 start, Vector3 end)
	{
		if (SubspaceEffectInProgress)
			return;

		_view.Hide(true);

		SetPosition(_serverShipPos);
		_portalStart = _serverShipPos;
		_portalEnd = end;
		_startRotation = transform.rotation;
		_endRotation = Quaternion.LookRotation(Vector3.Cross(_portalEnd - _portalStart, Vector3.up), Vector3.up);
		_startScale = transform.localScale;
		_endScale = Vector3.zero;
		_enterOrExistPortal = true;

		InitSubspaceAnimation();
	}

	/// <summary>
	/// Shows a teleport effect at the start point. The ship grows from zero to its current scale,
	/// with its rotation fixed across the path.
	/// </summary>
	public void ShowExitSubspaceAnimation(Vector3 start, Vector3 end)
	{
		if (SubspaceEffectInProgress)
			return;

		var portalEffect = BattleResourceContainer.Instance.CreateTeleportEffectView();
		portalEffect.transform.position = start;

		_portalStart = start;
		_portalEnd = end;
		_endRotation = Quaternion.LookRotation(Vector3.Cross(_portalEnd - _portalStart, Vector3.up), Vector3.up);
		_startRotation = _endRotation;
		_startScale = Vector3.zero;
		_endScale = transform.localScale;
		_enterOrExistPortal = false;

		InitSubspaceAnimation();
	}

	private void InitSubspaceAnimation()
	{
		_enterPortalRemainingDuration = EnterSubspaceDuration;
		_currPortalPos = _portalStart;
		_portalRotationDisabled = false;
	}

	/// <summary>
	/// Example: duration 0.5 and 0.25 remaining give a completeness of 0.5. On the last frame it
	/// can exceed 1, but Unity's Lerp clamps it.
	/// </summary>
	private void UpdateEnteringPortal()
	{
		if (_enterPortalRemainingDuration < 0)
			return;

		_enterPortalRemainingDuration -= Time.deltaTime * AppGlobalVariables.TimeScale;
		float completeness = 1 - (_enterPortalRemainingDuration / EnterSubspaceDuration);

		_currPortalPos = Vector3.Lerp(_portalStart, _portalEnd, completeness);

		if (IsMoving)
		{
			_portalRotationDisabled = false;
		}
		if (!_portalRotationDisabled)
		{
			transform.rotation = Quaternion.Lerp(_startRotation, _endRotation, completeness);
		}

		transform.localScale = Vector3.Lerp(_startScale, _endScale, completeness);

		// Only the entering animation removes the ship; the exit animation just ends.
		if (_enterPortalRemainingDuration <= 0 && _enterOrExistPortal)
		{
			var portalEffect = BattleResourceContainer.Instance.CreateTeleportEffectView();
			portalEffect.transform.position = _shipRootTransform.position;
			RemoveShip(false, false);
		}
	}

	private float _enterPortalRemainingDuration = -1;
	private Vector3 _portalStart;
	private Vector3 _portalEnd;
	private Vector3 _currPortalPos;
	private Vector3 _startScale;
	private Vector3 _endScale;
	private Quaternion _startRotation;
	private Quaternion _endRotation;
	private bool _enterOrExistPortal;
	private bool _portalRotationDisabled;

	float moveSpeed = 400;
	float rotateSpeed = 0.004f;

	/// <summary>
	/// A ship counts as a bot when it has a preset or is of an alien type.
	/// </summary>
	public bool IsBot
	{
		get { return (!string.IsNullOrEmpty(ShipPreset)) || IsAlien(Type); }
	}
}
