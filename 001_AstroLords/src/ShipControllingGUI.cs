/*
 * Turns mouse or touch input on the current ship's weapon slots into shots. The instance that owns
 * a slot prefab becomes the static InstanceWithWeaponSlots, builds the slot buttons in Awake and
 * handles input each frame. A press on a slot selects it; holding away from the interface
 * recomputes angle and power from the cursor's offset to the ship and draws a drag arrow; release
 * fires through OnShootPressed. Angle and power live in static tables keyed by trajectory settings
 * type, so weapons of one type share them. A separate mode, confirmed by popup, lets the player
 * drag slot buttons to saved positions and suspends shooting.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Battle;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Tutorial;
using Battle;
using Battle.Weapons;
using UnityEngine;
using ShootTrajectorySettingsType = Battle.Weapons.ShellConfig.ShootTrajectorySettingsType;
using Time = UnityEngine.Time;

public class ShipControllingGUI : ShipGUI
{

	/// <summary>
	/// Seconds of Time.time after a press within which a release still fires, even when it ends
	/// over the interface.
	/// </summary>
	private const float PressDragTreshold = 0.3f;
	/// <summary>
	/// Power is clamped to 0..MaxPower, and the power sprites fill by power / MaxPower.
	/// </summary>
	private const int MaxPower = 100;

	/// <summary>
	/// Rocket weapons never get less power than this from cursor dragging.
	/// </summary>
	public const int MinPowerForRockets = 40;

	[SerializeField]
	private GameObject _controllingParent;
	[SerializeField]
	private GameObject _weaponSlotsParent;
	[SerializeField]
	private UITable _weaponSlotsTable;
	[SerializeField]
	private List<Transform> _weaponSlotsPositions;

	[SerializeField]
	private List<BattleWeaponButtonView> _shownSlots = new List<BattleWeaponButtonView>();
	[SerializeField]
	private BattleWeaponButtonView _slotPrefab;

	[SerializeField]
	private UISprite _energy;
	[SerializeField]
	private GameObject _notEnoughEnergy;

	/// <summary>
	/// Set in Awake by the instance that has a slot prefab. The static shot-result handlers and
	/// SetSelectedSlot dereference it, so such an instance has to exist when they run.
	/// </summary>
	private static ShipControllingGUI _instanceWithWeaponSlots;

	public static ShipControllingGUI InstanceWithWeaponSlots
	{
		get { return _instanceWithWeaponSlots; }
	}

	[SerializeField]
	private Material _greenLine;
	[SerializeField]
	private Material _redLine;

	private float _energyAlertRemainingTime;


	/// <summary>
	/// Returns a slot button for a tutorial, or null when there is no slot instance or the index is
	/// out of range.
	/// </summary>
	public static Transform GetTutorialButton(int slotInd)
	{
		if (InstanceWithWeaponSlots == null || InstanceWithWeaponSlots._shownSlots == null || slotInd < 0 || slotInd >= InstanceWithWeaponSlots._shownSlots.Count)
		{
			return null;
		}

		return InstanceWithWeaponSlots._shownSlots[slotInd].transform;
	}

	private void Awake()
	{
		if (_slotPrefab != null)
		{
			_instanceWithWeaponSlots = this;

			// The prefab is only a template, so it is hidden before slot copies are made from it
			// using WeaponManager.SlotsCount.
			_slotPrefab.gameObject.SetActive(false);
			AppUtils.AdjustViewsCount(_shownSlots, _weaponSlotsParent, _slotPrefab, WeaponManager.SlotsCount, true);

			if (_weaponSlotsTable != null)
			{
				// The enabled check matters because InitPositions, at the end of this Awake,
				// disables the table when the player has saved custom slot positions, and that
				// happens before this delayed call runs.
				MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () =>
				{
					if (_weaponSlotsTable.enabled)
					{
						_weaponSlotsTable.Reposition();
					}
				});
			}
			else
			{
				// Without a table, slot i takes the local position of _weaponSlotsPositions[i], so
				// that list needs at least as many entries as there are slots.
				for (int i = 0; i < _shownSlots.Count; i++)
				{
					_shownSlots[i].transform.localPosition = _weaponSlotsPositions[i].localPosition;
				}
			}
		}

		if (_draggingViewParent != null)
		{
			// Base rotation of the drag view; UpdateDraggingView replaces only its x angle.
			startDraggingAngles = _draggingViewParent.transform.localEulerAngles;
		}

		// The static tables are rebuilt on each Awake with a zero for every trajectory settings
		// type, None included, so lookups for a missing weapon still find a key.
		SelectedAngleByWeaponType = new Dictionary<ShootTrajectorySettingsType, int>();
		SelectedPowerByWeaponType = new Dictionary<ShootTrajectorySettingsType, int>();
		foreach (ShootTrajectorySettingsType settingsType in System.Enum.GetValues(typeof(ShootTrajectorySettingsType)))
		{
			SelectedAngleByWeaponType.Add(settingsType, 0);
			SelectedPowerByWeaponType.Add(settingsType, 0);
		}

		InitPositions();
	}

	private void OnDestroy()
	{
		if (_instanceWithWeaponSlots == this)
		{
			_instanceWithWeaponSlots = null;
		}
	}

	public override void SetShip(ShipBase ship)
	{
		if (_ship == ship)
		{
			return;
		}

		base.SetShip(ship);

		if (_slotPrefab != null)
		{
			for (int i = 0; i < _shownSlots.Count; i++)
			{
				// Slot view i shows the new ship's weapon in slot i.
				_shownSlots[i].Show(_ship.WeaponManager[i], i);
			}
		}

		// Clearing the selection and held-press state stops a press begun for the previous ship
		// from counting as a release for this one. The controls stay hidden until Update shows
		// them for a ship that is not retreating.
		SelectedSlotIndex = -1;
		_prevPressed = false;
		if (_controllingParent != null)
		{
			_controllingParent.SetActive(false);
		}
	}

	protected override void Update()
	{
		base.Update();

		if (_ship == null)
		{
			return;
		}

		// While slot positions are being edited, shooting input and the drag view are not updated.
		if (_controllingParent != null && !DraggingShellsEnabled)
		{
			bool shouldBeActive = !_ship.IsRetreating;
			if (shouldBeActive != _controllingParent.activeSelf)
			{
				_controllingParent.SetActive(shouldBeActive);
			}

			if (_instanceWithWeaponSlots == this)
			{
				UpdateAlert();
			}

			UpdateShooting();

			UpdateDraggingView();

			if (_energy != null)
			{
				_energy.fillAmount = _ship.Energy / _ship.MaxEnergy;
			}

			// The arrow is green only if the current ship can use the selected slot and its
			// cooldown is over.
			if (_dragArrow != null && SelectedSlotIndex >= 0 && SelectedSlotIndex < WeaponManager.SlotsCount)
			{
				SetDraggingArrowColor(BattleInstance.CurrentShip.CanUseWeapon(SelectedSlotIndex) && BattleInstance.CurrentShip.CanUseWeaponByCooldown(SelectedSlotIndex));
			}
		}
	}

	public void SetDraggingArrowColor(bool canShoot)
	{
		Material mtl = canShoot ? _greenLine : _redLine;
		if (_dragArrow.sharedMaterial != mtl)
		{
			_dragArrow.sharedMaterial = mtl;
		}
	}

	public static void OnShootPressedSuccess(int slotIndex)
	{
		_instanceWithWeaponSlots._shownSlots[slotIndex].ShowShotSuccessAlert();
	}

	public static void OnShootPressedFailByOtherRestrictions(int slotIndex)
	{
		_instanceWithWeaponSlots._shownSlots[slotIndex].ShowOtherRestrictionsAlert();
	}

	public static void OnShootPressedFailByEnergy(int slotIndex)
	{
		// Energy failures have no per-slot alert. This starts a 0.1 second timer that UpdateAlert
		// passes to BattleWeaponButtonView.UpdateAlert together with the not-enough-energy object
		// each frame.
		_instanceWithWeaponSlots._energyAlertRemainingTime = 0.1f;
	}

	public static void OnShootPressedFailByCooldown(int slotIndex)
	{
		_instanceWithWeaponSlots._shownSlots[slotIndex].ShowNotFinishedCooldownAlert();
	}


	private void UpdateAlert()
	{
		_energyAlertRemainingTime = BattleWeaponButtonView.UpdateAlert(_notEnoughEnergy, _energyAlertRemainingTime);
	}

	/// <summary>
	/// A value of -1 means no slot is selected.
	/// </summary>
	public static int SelectedSlotIndex { get; private set; }

	public static Weapon GetSelectedWeapon(int selectedSlot)
	{
		if (BattleInstance.CurrentShip == null)
		{
			return null;
		}

		return BattleInstance.CurrentShip.WeaponManager[selectedSlot];
	}

	public static Weapon SelectedWeapon
	{
		get
		{
			return GetSelectedWeapon(SelectedSlotIndex);
		}
	}

	/// <summary>
	/// Key into the angle and power tables: the trajectory type of the slot's weapon, or None when
	/// there is no current ship or weapon.
	/// </summary>
	private static ShootTrajectorySettingsType GetSelectedWeaponType(int selectedSlot)
	{
		Weapon weapon = GetSelectedWeapon(selectedSlot);
		if (weapon != null)
		{
			return ShellConfig.GetTrajectorySettingsType(weapon.Type);
		}

		return ShootTrajectorySettingsType.None;
	}

	private static Dictionary<ShootTrajectorySettingsType, int> SelectedAngleByWeaponType;

	public static int GetSelectedAngle(int slotIndex)
	{
		return SelectedAngleByWeaponType[GetSelectedWeaponType(slotIndex)];
	}

	public static int SelectedAngle
	{
		get
		{
			return SelectedAngleByWeaponType[GetSelectedWeaponType(SelectedSlotIndex)];
		}
	}

	private static void SetSelectedAngle(int slotIndex, int angle)
	{
		SelectedAngleByWeaponType[GetSelectedWeaponType(slotIndex)] = angle;
	}

	private static Dictionary<ShootTrajectorySettingsType, int> SelectedPowerByWeaponType;

	public static int GetSelectedPower(int slotIndex)
	{
		return SelectedPowerByWeaponType[GetSelectedWeaponType(slotIndex)];
	}

	public static int SelectedPower
	{
		get
		{
			return SelectedPowerByWeaponType[GetSelectedWeaponType(SelectedSlotIndex)];
		}
	}

	private static void SetSelectedPower(int slotIndex, int power)
	{
		SelectedPowerByWeaponType[GetSelectedWeaponType(slotIndex)] = power;
	}

	public static void SetSelectedSlot(int slotIndex)
	{
		SelectedSlotIndex = slotIndex;

		for (int i = 0; i < _instanceWithWeaponSlots._shownSlots.Count; i++)
		{
			_instanceWithWeaponSlots._shownSlots[i].UpdateSelected();
		}
	}

	private void OnSlotPressStarted(int slotInd)
	{
		// Empty slots, null or of type None, leave the selection unchanged.
		Weapon weapon = BattleInstance.CurrentShip.WeaponManager[slotInd];
		if (weapon == null || weapon.Type == EntityType.None)
		{
			return;
		}

		// Selects by the weapon's own SlotIndex rather than by the pressed view index.
		SetSelectedSlot(weapon.SlotIndex);
	}

	private void OnSlotPressEnd(int slotInd, bool overInterfaces)
	{
		int selectedSlot = slotInd;

		Weapon weapon = BattleInstance.CurrentShip.WeaponManager[selectedSlot];
		if (weapon == null || weapon.Type == EntityType.None)
		{
			return;
		}

		bool isDraggable = ShellConfig.WeaponShootingIsDraggable(weapon.Type);

		if (_currPressChangedSelectedSlot && overInterfaces && isDraggable)
		{
			//не выстреливаем если игрок отпустил мышку над интерфейсами (но не над этим слотом с оружием из интерфейсов, который стал выбранным по этому нажатию)
			return;
		}

		// On mobile UI each release clears the selection, so every shot starts with a new press on
		// a slot.
		if (AppGlobalVariables.MobileUI)
		{
			SetSelectedSlot(-1);
		}

		if (isDraggable)
		{
			// Draggable weapons fire with the stored angle and power on a quick tap or on any
			// release away from the interface. Example: a press at 10.0 s released over the
			// interface at 10.2 s fires, but released at 10.5 s it does not.
			if (Time.time < _pressStartTime + PressDragTreshold || !overInterfaces)
			{
				OnShootPressed(selectedSlot, GetSelectedAngle(selectedSlot), GetSelectedPower(selectedSlot));
			}
		}
		else
		{
			// Non-draggable weapons fire on every release with angle and power 0.
			OnShootPressed(weapon.SlotIndex, 0, 0);
		}

	}

	public static bool IsTargeting
	{
		get
		{
			return InstanceWithWeaponSlots != null && InstanceWithWeaponSlots._isTargeting;
		}
	}

	public bool CursorOverInterfaces { get; private set; }

	/// <summary>
	/// Runs only on the slot instance and handles input by edge: press start, hold, release, idle.
	/// </summary>
	private void UpdateShooting()
	{
		if (InstanceWithWeaponSlots != this)
		{
			return;
		}

		bool pressed = AstroInput.GetMouseButton(0);
		Collider touchedCollider = InertialCameraManager.GetColliderUnderCursor();
		// Any collider under the cursor counts as being over the interface.
		CursorOverInterfaces = touchedCollider != null;

		// Reset every frame; only a held press with a selected slot sets it again.
		_isTargeting = false;

		if (!_prevPressed && pressed)
		{
			int prevSelectedSlot = SelectedSlotIndex;
			_pressStartTime = Time.time;
			if (_draggingViewParent != null)
			{
				_draggingViewParent.SetActive(true);
			}

			int slotWithMouseOver = GetSlotWithMouseOver(touchedCollider);
			if (slotWithMouseOver != -1)
			{
				OnSlotPressStarted(slotWithMouseOver);
			}

			// Lets OnSlotPressEnd tell a press that only picked a weapon from one that aims it.
			_currPressChangedSelectedSlot = prevSelectedSlot != SelectedSlotIndex;
		}
		else if (_prevPressed && pressed)
		{
			if (SelectedSlotIndex != -1)
			{
				_isTargeting = true;
			}
		}
		else if (_prevPressed && !pressed)
		{
			if (_draggingViewParent != null)
			{
				_draggingViewParent.SetActive(false);
			}

			// Release fires for the slot selected at that moment, not for the slot under the
			// cursor.
			OnSlotPressEnd(SelectedSlotIndex, CursorOverInterfaces);
		}
		else
		{
			if (!pressed)
			{
				if (_draggingViewParent != null)
				{
					_draggingViewParent.SetActive(false);
				}
			}
		}

		_prevPressed = pressed;

		// Angle and power follow the cursor only while it is held away from the interface. A
		// release over the interface therefore uses the values from the last frame spent outside
		// it.
		if (pressed && !CursorOverInterfaces)
		{
			CalculateCurrentAnglePower();
		}
	}

	private int GetSlotWithMouseOver(Collider touchedCollider)
	{
		for (int i = 0; i < _shownSlots.Count; i++)
		{
			if (_shownSlots[i].ContainsCollider(touchedCollider))
			{
				return i;
			}
		}

		return -1;
	}

	private bool _prevPressed;
	private bool _currPressChangedSelectedSlot;
	private bool _isTargeting;
	private float _pressStartTime;

	/// <summary>
	/// Screen-pixel drag range mapped to power: at or below MinDrag power is 0, at or above MaxDrag
	/// it is full. UpdateDraggingView also caps the arrow with MaxDrag through WorldToGUIDistance.
	/// </summary>
	[SerializeField]
	private int MaxDrag = 300;
	[SerializeField]
	private int MinDrag = 150;

	[SerializeField]
	private GameObject _draggingViewParent;
	[SerializeField]
	private UILabel _dragAngle;
	[SerializeField]
	private List<UIFilledSprite> _powerSprites;

	[SerializeField]
	private LineRenderer _dragArrow;
	private Vector3 startDraggingAngles;

	[SerializeField]
	private Transform cursorScreenPos;
	[SerializeField]
	private Transform shipScreenPos;


	/// <summary>
	/// Reads the selection and press state from the slot instance, so every instance's drag view
	/// follows the shared input.
	/// </summary>
	private void UpdateDraggingView()
	{
		if (_draggingViewParent == null)
		{
			return;
		}

		if (InstanceWithWeaponSlots == null || DraggingShellsEnabled)
		{
			return;
		}

		int selectedSlot = SelectedSlotIndex;

		bool showViewParent = !InstanceWithWeaponSlots.CursorOverInterfaces && InstanceWithWeaponSlots._prevPressed && selectedSlot != -1;
		_draggingViewParent.SetActive(showViewParent);
		if (!showViewParent)
		{
			return;
		}

		int angle = GetSelectedAngle(selectedSlot);
		_dragAngle.text = Mathf.RoundToInt(angle).ToString();
		// Example: power 40 fills each power sprite to 0.4.
		float selectedPowerScale = (float)GetSelectedPower(selectedSlot) / MaxPower;
		foreach (UIFilledSprite fs in _powerSprites)
		{
			fs.fillAmount = selectedPowerScale;
		}

		//stretching
		Vector3 cursorPos = AstroInput.mousePosition;

		float dragDist;
		Weapon weapon = SelectedWeapon;
		Vector3 shipGuiPos = GetShipGUIPos();
		if (weapon != null && weapon.Type == EntityType.Move)
		{
			//ограничиваем длину индикатора до максимальной дистанции перемещения
			float requiredDist = CalcShootRequiredDist();
			float maxDist = CalcMaxMoveDist();
			requiredDist = System.Math.Min(requiredDist, maxDist);
			dragDist = WorldToGUIDistance(requiredDist);
		}
		else
		{
			if (shipScreenPos != null)
			{
				shipScreenPos.position = shipGuiPos;
			}
			Vector3 worldCursorPos = UICamera.currentCamera.ScreenToWorldPoint(cursorPos);
			if (cursorScreenPos != null)
			{
				cursorScreenPos.position = worldCursorPos;
			}

			// Other weapons use the cursor's GUI-space offset from the ship, flattened to the
			// plane and capped at MaxDrag.
			Vector3 dist = worldCursorPos - shipGuiPos;
			dist.z = 0;

			float maxDist = WorldToGUIDistance(MaxDrag);
			dragDist = Mathf.Min(dist.magnitude, maxDist);
		}

		// z is set to 1 only for the arrow's points, after the distance above has been measured.
		shipGuiPos.z = 1;

		_dragArrow.SetPosition(0, shipGuiPos);
		// The end point is dragDist along x, rotated by angle degrees about the z axis.
		_dragArrow.SetPosition(1, shipGuiPos + Quaternion.AngleAxis(angle, Vector3.forward) * new Vector3(dragDist, 0, 0));

		Vector3 newDraggingAngles = startDraggingAngles;
		// The drag view turns about x by the negated angle, normalised by
		// GeometryUtils.correctAngle; its other axes keep their start values.
		newDraggingAngles.x = GeometryUtils.correctAngle(-angle);
		_draggingViewParent.transform.localEulerAngles = newDraggingAngles;
	}

	/// <summary>
	/// Measures a world length along x at the origin by mapping both ends to GUI space and taking
	/// the horizontal gap.
	/// </summary>
	private float WorldToGUIDistance(float worldDist)
	{
		Vector3 screenPos1 = GuiPanelAutoPosition.TransformWorldPosToGUIPos(Vector3.zero, 0);
		Vector3 screenPos2 = GuiPanelAutoPosition.TransformWorldPosToGUIPos(new Vector3(worldDist, 0, 0), 0);

		return Mathf.Abs(screenPos1.x - screenPos2.x);
	}

	/// <summary>
	/// World distance in the z=0 plane between the current ship and the point
	/// BattleCameraController.Get0ZPoint returns for the cursor ray.
	/// </summary>
	private float CalcShootRequiredDist()
	{
		Vector3 cursorPos = BattleCameraController.Get0ZPoint(BattleCameraController.Instance.BattleSceneCamera.ScreenPointToRay(AstroInput.mousePosition));
		Vector3 shipPos = BattleInstance.CurrentShip.transform.position;

		cursorPos.z = 0;
		shipPos.z = 0;

		return Vector3.Distance(shipPos, cursorPos);
	}

	/// <summary>
	/// Farthest move is Velocity * 1000 * PowerMultiply * 0.1. For example, Velocity 0.02 with
	/// PowerMultiply 5 gives 20 * 0.5 = 10.
	/// </summary>
	private float CalcMaxMoveDist()
	{
		WeaponBattleConfig moveWeaponBconfig = BattleConfig.Instance.GetWeaponBattleConfig(EntityType.Move);
		float powerScale = moveWeaponBconfig.PowerMultiply * 0.1f;
		return moveWeaponBconfig.Velocity * 1000f * powerScale;
	}

	private Vector3 GetShipGUIPos()
	{
		return GuiPanelAutoPosition.TransformWorldPosToGUIPos(BattleInstance.CurrentShip.transform.position, 0);
	}

	/// <summary>
	/// Stores power and angle for the selected slot's weapon type, from the cursor's position
	/// relative to the current ship.
	/// </summary>
	public void CalculateCurrentAnglePower()
	{
		if (BattleCameraController.Instance == null || BattleCameraController.Instance.BattleSceneCamera == null || BattleInstance.CurrentShip == null)
		{
			//может быть пустым если в ремонтке нажать "..."
			return;
		}

		Vector2 cursorPos = AstroInput.mousePosition;
		Vector3 screenPos = BattleCameraController.Instance.BattleSceneCamera.WorldToScreenPoint(BattleInstance.CurrentShip.transform.position);
		screenPos.z = 0;

		Vector3 cursorPos2D = cursorPos;
		cursorPos2D.z = 0;
		Vector3 vFromScreenPosToCursor = cursorPos2D - screenPos;

		int power;
		Weapon weapon = SelectedWeapon;
		if (weapon != null && weapon.Type == EntityType.Move)
		{
			float requiredDist = CalcShootRequiredDist();
			float maxDist = CalcMaxMoveDist();
			// Move power is the share of the maximum move distance reached, clamped to 0..100; a
			// distance of 5 out of 10 gives 50.
			power = Mathf.RoundToInt(Mathf.Clamp(MaxPower * requiredDist / maxDist, 0, MaxPower));
		}
		else
		{
			// Screen distance maps linearly between MinDrag and MaxDrag. With the defaults 150 and
			// 300, 225 pixels gives 0.5 and power 50.
			float powerScale = (vFromScreenPosToCursor.magnitude - MinDrag) / (MaxDrag - MinDrag);
			power = Mathf.RoundToInt(Mathf.Clamp01(powerScale) * MaxPower);

			int powerLowLimit = 0;
			if (weapon != null && ShellConfig.GetWeaponCategory(weapon.Type) == WeaponCategory.ROCKETS)
			{
				powerLowLimit = MinPowerForRockets;
			}

			power = Mathf.Max(powerLowLimit, power);
		}
		SetSelectedPower(SelectedSlotIndex, power);

		// Angle is in whole degrees from Atan2. Negatives are wrapped, so -90 becomes 270 and
		// results lie in 0 to 359.
		int angle = Mathf.RoundToInt(Mathf.Atan2(vFromScreenPosToCursor.y, vFromScreenPosToCursor.x) * 180 / Mathf.PI);
		if (angle < 0)
		{
			angle = 360 + angle;
		}
		SetSelectedAngle(SelectedSlotIndex, angle);
	}

	/// <summary>
	/// Checks special conditions, energy and cooldown without stopping at the first failure, so
	/// every failing reason shows its alert. The ship shoots only if all three pass.
	/// </summary>
	public static void OnShootPressed(int slotIndex, int angle, int power)
	{
		bool shootSuccess = true;

		if (!BattleInstance.CurrentShip.CanUseWeaponBySpecialConditions(slotIndex))
		{
			OnShootPressedFailByOtherRestrictions(slotIndex);
			shootSuccess = false;
		}
		if (!BattleInstance.CurrentShip.CanUseWeaponByEnergy(slotIndex))
		{
			OnShootPressedFailByEnergy(slotIndex);
			shootSuccess = false;
		}
		if (!BattleInstance.CurrentShip.CanUseWeaponByCooldown(slotIndex))
		{
			OnShootPressedFailByCooldown(slotIndex);
			shootSuccess = false;
		}

		if (!shootSuccess)
		{
			return;
		}

		BattleInstance.CurrentShip.Shoot(slotIndex, angle, power);
	}

	private void InitPositions()
	{
		DraggingShellsEnabled = false;

		// A saved X coordinate for slot 0 under the current player's name marks custom slot
		// positions. The table layout is then turned off so it does not move the slots.
		string keyPattern = "_ShellPos" + 0.ToString() + "X";
		bool hasCustomCooordinates = PlayerPrefs.HasKey(PlayerModel.CurrPlayerName + keyPattern);
		if (_weaponSlotsTable != null)
		{
			_weaponSlotsTable.enabled = !hasCustomCooordinates;
		}

		for (int ind = 0; ind < _shownSlots.Count; ind++)
		{
			if (_shownSlots[ind].DraggableInterface != null)
			{
				// Each draggable slot gets its own key: ShellPos plus its index.
				_shownSlots[ind].DraggableInterface.Init(true, "ShellPos" + ind);
			}
		}
	}

	/// <summary>
	/// The setter shows the edit-mode indicator and pushes the flag to every slot's draggable
	/// interface; Update skips shooting while it is true.
	/// </summary>
	public bool DraggingShellsEnabled
	{
		get { return _draggingShellsEnabled; }
		private set
		{
			_draggingShellsEnabled = value;

			if (_draggingShellsEnabledParent != null)
			{
				_draggingShellsEnabledParent.SetActive(_draggingShellsEnabled);
			}

			for (int i = 0; i < _shownSlots.Count; i++)
			{
				if (_shownSlots[i].DraggableInterface != null)
				{
					_shownSlots[i].DraggableInterface.DraggingEnabled = _draggingShellsEnabled;
				}
			}
		}
	}

	[SerializeField]
	private GameObject _draggingShellsEnabledParent;
	private bool _draggingShellsEnabled;

	/// <summary>
	/// Turning edit mode on needs confirmation in a popup, while turning it off is immediate.
	/// </summary>
	public void OnDraggingShellsPressed()
	{
		if (!DraggingShellsEnabled)
		{
			ConfirmationPopup.Show(delegate(bool confirmed)
				{
					if (!confirmed)
					{
						return;
					}

					DraggingShellsEnabled = true;

				}, AstroLordsLocalization.getValue("ENABLE_EDIT_SHELLS_POS_MODE_CONFIRMATION"));
		}
		else
		{
			DraggingShellsEnabled = false;
		}
	}
}
