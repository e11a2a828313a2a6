using UnityEngine;

using AstroLords.Battle;
using AstroLords.Domain;
using Battle;
using Battle.Weapons;
using ShootTrajectorySettingsType = Battle.Weapons.ShellConfig.ShootTrajectorySettingsType;
using System.Collections.Generic;

/// <summary>
/// Кнопка-слот перетаскивания и захвата
/// </summary>
public class DragWeaponSlotButton : BaseWeaponSlotButton
{
	/// <summary>
	/// Мин сила для выпуска ракет
	/// </summary>
    public const int MinPowerForRockets = 40;

	/// <summary>
	/// Границы перетаскивания выстрела
	/// </summary>
	private const int MAX_DRAG = 1;

	/// <summary>
	/// Максимальная степень выстрела
	/// </summary>
	private const int MaxPower = 100;

	/// <summary>
	/// Прооземленность для отрисовки стрелки
	/// </summary>
	protected float lineRendererOffset = -0.001f; // Above GUI to see properly

    #region Slider params

    /// <summary>
    /// Нажатые слоты
    /// </summary>
    private static List<DragWeaponSlotButton> _pressedSlots = new List<DragWeaponSlotButton>();

	/// <summary>
	/// Линия отрисовки падения траектории
	/// </summary>
	public LineRenderer lineRenderer { get; set; }

	/// <summary>
	/// Строка отображения угла выстрела
	/// </summary>
	public UILabel angleLabel { get; set; }

	/// <summary>
	/// Строка отображения степени выстрела
	/// </summary>
	public UILabel powerLabel { get; set; }

	public UIFilledSprite[] powerBars;
	public Transform anglePowerPanel { get; set; }

    #endregion

	public bool mustStoreShotValues { get; set; }

	/// <summary>
	/// Текущий угол выстрела
	/// </summary>
	protected int _currentAngle;

	/// <summary>
	/// Текущая степень выстрела
	/// </summary>
	private int _currentPower;

	/// <summary>
	/// Панель текущего корабря
	/// </summary>
	private CurrentShipGui _gui;

	/// <summary>
	/// Тип настроек траекторти выстрела
	/// </summary>
	private ShootTrajectorySettingsType _shootTrajectorySettingsType;

	/// <summary>
	/// Позиция текущая
	/// </summary>
	protected Vector3 _myPos;

	/// <summary>
	/// Позиция курсора
	/// </summary>
	protected Vector3 _currentPos;

	/// <summary>
	/// Кнопка нажата?
	/// </summary>
	protected bool _isPressed = false;

	/// <summary>
	/// Объект уничтожен?
	/// </summary>
	protected bool _isDestroyed = false;

	/// <summary>
	/// Включен режим клавиатуры?
	/// </summary>
	protected bool _isKeyboard = false;

	/// <summary>
	/// Событие нажатия
	/// </summary>
	public event OnWeaponSlotButtonPress pressed = null;

	/// <summary>
	/// Событие нажатия кнопки
	/// </summary>
	public override event OnWeaponSlotButton onTap = null;

	/// <summary>
	/// Угол выстрела
	/// </summary>
	public int CurrentAngle
	{
		get
		{
			return _currentAngle;
		}
	}

	/// <summary>
	/// Степень выстрела
	/// </summary>
	public int CurrentPower
	{
		get
		{
			int min = 1;
			if (BattleInstance.CurrentShip != null)
			{
				Weapon weapon = BattleInstance.CurrentShip.WeaponManager[Index];
				if (weapon != null && ShellConfig.GetWeaponCategory(weapon.Type) == WeaponCategory.ROCKETS)
				{
					min = MinPowerForRockets;
				}
			}
			return Mathf.Max(min, _currentPower);
		}
	}

	public int SlotInd
	{
		get;
		private set;
	}

	/// <summary>
	/// Тип траектории выстрела
	/// </summary>
	public override ShootTrajectorySettingsType ShootTrajectorySettingsType
	{
		get
		{
			return _shootTrajectorySettingsType;
		}
	}

	/// <summary>
	/// Настройка кнопки
	/// </summary>
	/// <param name="gui">GUI</param>
	/// <param name="shootTrajectorySettingsType">Траектория выстрела</param>
	public void Init(CurrentShipGui gui, ShootTrajectorySettingsType shootTrajectorySettingsType, int slotInd)
	{
		this._gui = gui;
		this._shootTrajectorySettingsType = shootTrajectorySettingsType;
		this.SlotInd = slotInd;
	}

	public int LastAngle
	{
		get
		{
			return _gui.GetLastAngle(_shootTrajectorySettingsType);
		}

		private set
		{
			_gui.SetLastAngle(_shootTrajectorySettingsType, value);
		}
	}

	public int LastPower
	{
		get
		{
			return _gui.GetLastPower(_shootTrajectorySettingsType);
		}

		private set
		{
			_gui.SetLastPower(_shootTrajectorySettingsType, value);
		}
	}

	public static void Init()
	{
		_pressedSlots.Clear();
	}

	public static bool IsAnyPressed
	{
		get
		{
			return _pressedSlots.Count > 0;
		}
	}

	/// <summary>
	/// Старт
	/// </summary>
	/// <returns></returns>
	protected virtual void Start()
	{
		mustStoreShotValues = true;
		//Arrow stuff
		lineRendererOffset = lineRenderer.transform.position.z;
		_myPos = lineRenderer.transform.position;
		_myPos.z = lineRendererOffset;

		//setting up the labels
		angleLabel.text = powerLabel.text = string.Empty;
	}

	/// <summary>
	/// Включение объекта
	/// </summary>
	/// <returns></returns>
	protected void OnEnable()
    {
		if (_isDestroyed)
		{
			return;
		}

		if (_isOver)
        {
            SetLastShotValues();
        }
    }

	/// <summary>
	/// Выключение объекта
	/// </summary>
	/// <returns></returns>
	protected void OnDisable()
	{
		if (_pressedSlots.Contains(this))
		{
			_pressedSlots.Remove(this);
		}

		if (_isDestroyed)
		{
			return;
		}

		if (lineRenderer!=null)
		{
			lineRenderer.SetVertexCount(0);
            lineRenderer.enabled = false;
		}

		powerLabel.text = angleLabel.text = string.Empty;
	}

	/// <summary>
	/// Обновление
	/// </summary>
	/// <returns></returns>
	protected override void Update()
	{
		base.Update();

		UpdateKeyboardInput();
    }

	/// <summary>
	/// Обновление ввода с клавиатуры
	/// </summary>
	/// <returns></returns>
	private void UpdateKeyboardInput()
	{
		if (!_isKeyboard)
		{
			return;
		}

		CalculateCurrentShotValuesForDragging(AstroInput.mousePosition, Weapon.Type);
	    DrawTargetingArrow(AstroInput.mousePosition);

		if (AstroInput.GetMouseButtonDown(0))
		{
			FinishShotCalculation();
		}
		else if (AstroInput.GetMouseButtonDown(1))
		{
			CancelShotCalculation();
		}
	}

	/// <summary>
	/// Курсор в области кнопки (иначе можно сократить событие аля onHover)
	/// </summary>
	/// <param name="isOver">r</param>
	/// <returns></returns>
	protected void OnHover(bool isOver)
	{
		if (!enabled)
		{
			return;
		}

		if (!collider.enabled)
		{
			return;
		}

		if (isOver)
		{
			SetLastShotValues();
		}
		else
		{
            lineRenderer.enabled = false;

			if (!_isPressed)
			{
				angleLabel.text = string.Empty;
				powerLabel.text = string.Empty;
			}
		}
    }

	/// <summary>
	/// Событие нажатия (как onClick)
	/// </summary>
	/// <param name="isPressed">Нажата?</param>
	/// <returns></returns>
	protected void OnPress(bool isPressed)
	{
		if (!BattleClient.Awaken)
		{
			return;
		}

		if (!isPressed && _isPressed)
		{
			FinishShotCalculation();
		}

		if (_isKeyboard)
		{
			return;
		}

		if (!isPressed)
		{
			CancelShotCalculation();
		}
		if (!enabled)
		{
			return;
		}

		if (!collider.enabled)
		{
			return;
		}

		if (isPressed && !_isPressed)
		{
			StartShotCalculation();
		}

		_isPressed = isPressed;
	}

	/// <summary>
	/// Перетаскивание прицела
	/// </summary>
	/// <param name="delta">Относительно вектора</param>
	/// <returns></returns>
	protected void OnDrag(Vector2 delta)
	{
		if (!BattleClient.Awaken)
		{
			return;
		}

		if (_isKeyboard)
		{
			return;
		}

		if (!enabled && !_isPressed)
		{
			return;
		}

		if (!collider.enabled)
		{
			return;
		}
		CalculateCurrentShotValuesForDragging(AstroInput.mousePosition, Weapon.Type);
		DrawTargetingArrow(AstroInput.mousePosition);
	}

	/// <summary>
	/// Обработка нажатия кнопки
	/// </summary>
	/// <returns></returns>
	protected override void OnButtonKeyPressed()
	{
		_isKeyboard = true;
		StartShotCalculation();
	}

	/// <summary>
	/// Обработка нажатия других кнопок
	/// </summary>
	/// <returns></returns>
	protected override void OnOtherButtonKeyPressed()
	{
		CancelShotCalculation();
	}

	/// <summary>
	/// Начать отображение прицела при нажатии на кнопку
	/// </summary>
	private void StartShotCalculation()
	{
		if (_pressedSlots.Contains(this))
		{
			return;
		}

		_pressedSlots.Add(this);

		pressed(this);
	}

	/// <summary>
	/// Закончить выстрел при отпускании кнопки
	/// </summary>
	private void FinishShotCalculation()
	{
		Shoot();
		CancelShotCalculation();
	}

	/// <summary>
	/// Отменить стрельбу, спрятать картинку
	/// </summary>
	private void CancelShotCalculation()
	{
		_isPressed = false;

		if (_pressedSlots.Contains(this))
		{
			_pressedSlots.Remove(this);
		}

		anglePowerPanel.gameObject.SetActive(false);
		_isKeyboard = false;
		angleLabel.text = powerLabel.text = string.Empty;
		lineRenderer.enabled = false;
		lineRenderer.SetVertexCount(0);
	}

	/// <summary>
    /// Рассчет угла выстрела для перемещения мышки
	/// </summary>
	/// <param name="mousePos">Позиция мышки</param>
	/// <param name="shell"></param>
	public void CalculateCurrentShotValuesForDragging(Vector2 screenMousePos, EntityType shell)
	{
		//Set current drag distance and check max values
		_myPos = lineRenderer.transform.position;
		_myPos.z = 0;

		var cursorPos = (Vector2)UICamera.currentCamera.ScreenToWorldPoint(screenMousePos);
        _currentPos = cursorPos;
        
        _currentPos.z = 0;
		Vector3 power = _currentPos - _myPos;
		power = Vector3.ClampMagnitude(power, MAX_DRAG);

		if (shell != EntityType.Move)
		{
			float shootVariable = power.magnitude / MAX_DRAG;
			_currentPower = Mathf.RoundToInt(Mathf.Clamp(shootVariable * (MaxPower + MinPowerForRockets) - MinPowerForRockets, 0, MaxPower));
		}
		else
		{
			var worldPos = AstroLords.Battle.BattleCameraController.Get0ZPoint(AstroLords.Battle.BattleCameraController.Instance.BattleSceneCamera.ScreenPointToRay(screenMousePos));
			var shipPos = BattleInstance.CurrentShip.transform.position;
			worldPos.z = 0;
			shipPos.z = 0;
			var dist = Vector3.Distance(shipPos, worldPos);

			var weaponConfig = BattleConfig.Instance.GetWeaponBattleConfig(EntityType.Move);
			float powerCef = weaponConfig.PowerMultiply * 1 * 0.1f;
			float velocity = weaponConfig.Velocity * 1000 * powerCef;
			_currentPower = Mathf.RoundToInt(Mathf.Clamp(100 * dist / velocity, 0, MaxPower));

		}
		_currentAngle = Mathf.RoundToInt(Mathf.Atan2(power.y, power.x) * Mathf.Rad2Deg);

		if (_currentAngle < 0)
		{
			_currentAngle = 360 + _currentAngle;
		}
	}

	/// <summary>
	/// Рассчет угла выстрела для попадания в точку
	/// </summary>
	/// <param name="mousePos">Позиция мышки</param>
	public void CalculateCurrentShotValuesForPointClick(Vector2 screenMousePos, EntityType shell)
	{
		if (_shootTrajectorySettingsType != ShootTrajectorySettingsType.PARABOLA)
		{
			CalculateCurrentShotValuesForDragging(screenMousePos, shell);
			return;
		}

		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(screenMousePos);
		var cursorPos = (Vector2) AstroLords.Battle.BattleCameraController.Get0ZPoint(ray);

		//Set current drag distance and check max values
		var targetPos = cursorPos - (Vector2) BattleInstance.Instance.shipManager.CurrentShip.Position;
		
		Battle.TrajectoryMath.BallisticTrajectory.GetAnglePowerThroughPoint(targetPos, Weapon, MaxPower, out _currentAngle, out _currentPower);
		if (_currentPower > MaxPower)
		{
			_currentPower = MaxPower;
		}
	}

	/// <summary>
	/// Отрисовка стрелки
	/// </summary>
	/// <param name="mousePos">Позиция мышки</param>
	private void DrawTargetingArrow(Vector2 screenMousePos)
	{
		anglePowerPanel.gameObject.SetActive(true);
        lineRenderer.enabled = true;

		var cursorPos = (Vector2)UICamera.currentCamera.ScreenToWorldPoint(screenMousePos);
        _currentPos = cursorPos;

        _currentPos.z = _myPos.z;

        anglePowerPanel.LookAt(new Vector3(_currentPos.x, _currentPos.y, anglePowerPanel.position.z), new Vector3(0, 0, -1));

		var start = lineRenderer.transform.position;
		start.z = lineRendererOffset;
		Vector3 power = _currentPos - _myPos;
		power = Vector3.ClampMagnitude(power, MAX_DRAG);
		_currentPos = power + start;
		_currentPos.z = lineRendererOffset;

		lineRenderer.SetVertexCount(2);
		lineRenderer.SetPosition(0, start);
		lineRenderer.SetPosition(1, _currentPos);

		float mult = power.magnitude / MAX_DRAG;
		var distantColor = new Color(mult, 1-mult, 1-mult, 1);
		lineRenderer.SetColors(new Color32(75, 165, 0, 230), distantColor);
		powerBars[0].fillAmount = _currentPower / (float)MaxPower;
		powerBars[1].fillAmount = _currentPower / (float)MaxPower;

		angleLabel.text = _currentAngle.ToString() + " *";
		powerLabel.text = _currentPower.ToString();
	}

	protected void SetLastShotValues()
	{
		if (!mustStoreShotValues)
		{
			return;
		}

		if (LastAngle > 0)
		{
			_currentAngle = LastAngle;
			angleLabel.text = LastAngle.ToString();
		}
		if(LastPower > 0)
		{
			_currentPower = LastPower;
			powerLabel.text = LastPower.ToString();
		}
		
	}

	/// <summary>
	/// Выстрел
	/// </summary>
	protected void Shoot() 
	{
	    if (CurrentPower <= 0)
	    {
	        return;
	    }

		if (mustStoreShotValues)
		{
			SaveAnglePower();
		}

		if (onTap != null)
		{
			onTap(this, new WeaponSlotButtonEventArgs(_currentAngle, CurrentPower));
		}
	}

	public void SaveAnglePower()
	{
		LastAngle = CurrentAngle;
		LastPower = CurrentPower;
	}
}
