/*
 * Runs the battle HUD for the player's current ship: weapon slot buttons, health, energy and
 * shield bars, the aiming line and tutorial highlights. Init(ShipBase) resets the panel, and
 * SetCurrentWeaponManager then rebuilds one button component for each non-empty slot. It also
 * resets the memory of angle, power and point-click mode kept for each trajectory type.
 * ActivateShipGui then sizes the icons and sets up the hotkeys. Shots come either from a slot's
 * tap or drag end through OnSlotTapOrDragEnd, or from a screen tap through OnTap for the selected
 * draggable slot. Update refreshes dimming, health and the arrow color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Tutorial;
using Battle;
using Battle.Weapons;

public class CurrentShipGui : MonoBehaviour
{
    public const int MoveSlotInd = 0;

    [SerializeField]
    private LineRenderer _lineRenderer;
    [SerializeField]
    private Material _greenLine;
    [SerializeField]
    private Material _redLine;
    [SerializeField]
    private UILabel _angleLabel;
    [SerializeField]
    private UILabel _powerLabel;
    [SerializeField]
    private Transform _anglePowerPanel;
    [SerializeField]
    private UIFilledSprite[] _powerBars;
    [SerializeField]
    private List<GameObject> _weaponSlots;
    [SerializeField]
    private List<TutorialShowableControl> _tutorialBlinkers;

    [SerializeField]
    private HotkeysBattleView _hotkeys;

    [SerializeField]
    private Transform _weaponSlotHighlight;
    [SerializeField]
    private UIFilledSprite _radialBarEnergy;
    [SerializeField]
    private UIFilledSprite _radialBarShield;
    [SerializeField]
    private UISprite _healthBar;
    [SerializeField]
    private UILabel _healthLabel;
    [SerializeField]
    private GuiPanelAutoPosition _autoPositionPanel;

    public GameObject DispelSprite;

    private WeaponManager _currentWeaponManager;
    /// <summary>
    /// One entry per hotkey slot, starting as null. Entries stay null for empty slots and are set
    /// back to null once a button reports IsEmpty.
    /// </summary>
    private List<BaseWeaponSlotButton> _weaponSlotButtons = Enumerable.Repeat(null as BaseWeaponSlotButton, AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount).ToList();

    private float _fullHp;
    
    private float _energy;
    private int _shield;

    public BaseWeaponSlotButton GetWeaponSlotButton(int ind)
    {
        return _weaponSlotButtons[ind];
    }

    public int Shield
    {
        get { return _shield; }
        set
        {
            _shield = value;
            _radialBarShield.fillAmount = _shield;
        }
    }

    public float Energy
    {
        get { return _energy; }
        // Ignored while there is no current ship. The value is clamped to [0, MaxEnergy] and the
        // bar shows the fraction. For example, with MaxEnergy 200 a value of 250 is stored as 200
        // and fills the bar.
        set
        {
            if (BattleInstance.CurrentShip == null)
            {
                return;
            }
            _energy = Mathf.Clamp(value, 0f, BattleInstance.CurrentShip.MaxEnergy);
            _radialBarEnergy.fillAmount = _energy / BattleInstance.CurrentShip.MaxEnergy;
        }
    }

    public ShipBase CurrentShip
    {
        get { return Battle.BattleInstance.Instance.shipManager.CurrentShip; }
    }

    /// <summary>
    /// Returns the first non-empty slot whose weapon has the given type, or -1 if none matches.
    /// GetWeaponSlotPos and SetWeaponBlinking use the result directly as an index, so the type must
    /// be equipped when they are called.
    /// </summary>
    private int GetWeaponSlotInd(EntityType weaponType)
    {
        for (int i = 0; i < AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount; ++i)
        {
            if (BattleInstance.CurrentShip.WeaponManager.IsEmptySlot(i))
            {
                continue;
            }
            Battle.Weapons.Weapon weapon = _currentWeaponManager[i];
            if (weapon.Type == weaponType)
            {
                return i;
            }
        }
        return -1;
    }

    public Vector2 GetWeaponSlotPos(EntityType weaponType)
    {
        int weaponSlotInd = GetWeaponSlotInd(weaponType);

        // The slot's world position is expressed in the local space of its grandparent transform.
        Transform weaponSlotTransform = _weaponSlots[weaponSlotInd].gameObject.transform;
        Transform anchor = weaponSlotTransform.parent.parent;
        return anchor.InverseTransformPoint(weaponSlotTransform.position);
    }

    public Vector2 GetShipGuiPos()
    {
        return transform.localPosition;
    }

    public void SetDraggingArrowColor(bool canShoot)
    {
        Material color = canShoot ? _greenLine : _redLine;
        // The material is only reassigned when it actually changes, because this runs every frame
        // from Update.
        if (_lineRenderer.sharedMaterial != color)
        {
            _lineRenderer.sharedMaterial = color;
        }
    }

    [SerializeField] private GameObject _weaponSlotTutorialBlinker;
    [SerializeField] private GameObject _energyBarTutorialBlinker;

    public void SetWeaponBlinking(EntityType weaponType)
    {
        int weaponSlotInd = GetWeaponSlotInd(weaponType);

        Transform weaponSlotTransform = _weaponSlots[weaponSlotInd].gameObject.transform;
        _weaponSlotTutorialBlinker.transform.localPosition = weaponSlotTransform.localPosition;
        _weaponSlotTutorialBlinker.SetActive(true);
    }

    public void SetEnergyBarBlinking()
    {
        _energyBarTutorialBlinker.SetActive(true);
    }

    public void ResetBlinking()
    {
        _energyBarTutorialBlinker.SetActive(false);
        _weaponSlotTutorialBlinker.SetActive(false);
    }

    /// <summary>
    /// These dictionaries hold per-trajectory-type state and stay null until
    /// SetCurrentWeaponManager creates them, so the getters and setters must not be called before a
    /// ship is set.
    /// </summary>
    private Dictionary<ShellConfig.ShootTrajectorySettingsType, int> _lastAngles;
    private Dictionary<ShellConfig.ShootTrajectorySettingsType, int> _lastPowers;
    private Dictionary<ShellConfig.ShootTrajectorySettingsType, bool> _lastPointClicks;

    [SerializeField] private Transform _aimEffect;

    public int GetLastAngle(Battle.Weapons.ShellConfig.ShootTrajectorySettingsType type)
    {
        return _lastAngles[type];
    }

    public int GetLastPower(Battle.Weapons.ShellConfig.ShootTrajectorySettingsType type)
    {
        return _lastPowers[type];
    }

    public void SetLastAngle(Battle.Weapons.ShellConfig.ShootTrajectorySettingsType type, int angle)
    {
        _lastAngles[type] = angle;
    }

    public void SetLastPower(Battle.Weapons.ShellConfig.ShootTrajectorySettingsType type, int power)
    {
        _lastPowers[type] = power;
    }

    public void SetIsPointClick(ShellConfig.ShootTrajectorySettingsType type, bool pointClick)
    {
        _lastPointClicks[type] = pointClick;
    }

    public bool GetIsPointClick(ShellConfig.ShootTrajectorySettingsType type)
    {
        // An unknown type counts as not being in point-click mode.
        if (!_lastPointClicks.ContainsKey(type))
        {
            return false;
        }
        return _lastPointClicks[type];
    }

    private void SetCurrentWeaponManager()
    {
        _currentWeaponManager = BattleInstance.CurrentShip.WeaponManager;

        // The dictionaries are rebuilt for each ship so that values from a previous ship do not
        // carry over. Every trajectory type starts at angle 0, power 0 and point-click mode on.
        _lastAngles = new Dictionary<ShellConfig.ShootTrajectorySettingsType, int>();
        _lastPowers = new Dictionary<ShellConfig.ShootTrajectorySettingsType, int>();
        _lastPointClicks = new Dictionary<ShellConfig.ShootTrajectorySettingsType, bool>();

        foreach (ShellConfig.ShootTrajectorySettingsType type in Enum.GetValues(typeof(ShellConfig.ShootTrajectorySettingsType)))
        {
            _lastAngles.Add(type, 0);
            _lastPowers.Add(type, 0);
            _lastPointClicks.Add(type, true);
        }

        for (int i = 0; i < AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount; ++i)
        {
            if (BattleInstance.CurrentShip.WeaponManager.IsEmptySlot(i))
            {
                _weaponSlots[i].gameObject.SetActive(false);
            }
            else
            {
                _weaponSlots[i].gameObject.SetActive(true);
                
                BaseWeaponSlotButton weaponSlotButton = _weaponSlots[i].GetComponent<BaseWeaponSlotButton>();
                // Any existing button component is removed first, so that a slot never ends up
                // holding two button components after a rebuild.
                if (weaponSlotButton != null)
                {
                    Destroy(weaponSlotButton);
                }
                
                Battle.Weapons.Weapon weapon = _currentWeaponManager[i];
                BaseWeaponSlotButton weaponSlotButtonNew = null;
                // Draggable weapons get a drag button wired to the shared aim widgets and the
                // press event. Other weapons get a plain tap button.
                if (ShellConfig.WeaponShootingIsDraggable(weapon.Type))
                {
                    DragWeaponSlotButton dragWeaponSlotButton = _weaponSlots[i].AddComponent<DragWeaponSlotButton>();
                    dragWeaponSlotButton.anglePowerPanel = _anglePowerPanel;
                    dragWeaponSlotButton.powerBars = _powerBars;
                    dragWeaponSlotButton.lineRenderer = _lineRenderer;
                    dragWeaponSlotButton.angleLabel = _angleLabel;
                    dragWeaponSlotButton.powerLabel = _powerLabel;
                    dragWeaponSlotButton.pressed += OnSlotPress;
                    dragWeaponSlotButton.Init(
                        this, 
                        Battle.Weapons.ShellConfig.GetTrajectorySettingsType(weapon.Type),
                        weapon.SlotIndex);
                    weaponSlotButtonNew = dragWeaponSlotButton;
                }
                else
                {
                    weaponSlotButtonNew = _weaponSlots[i].AddComponent<TapWeaponSlotButton>();
                }
                weaponSlotButtonNew.Index = i;
                _weaponSlotButtons[i] = weaponSlotButtonNew;
                weaponSlotButtonNew.SetWeapon(BattleInstance.CurrentShip, weapon);
                // Every button reports a tap or drag end here, and the handler decides whether to
                // fire.
                weaponSlotButtonNew.onTap += OnSlotTapOrDragEnd;
            }
        }

        _fullHp = BattleInstance.CurrentShip.MaxHP;
    }

    /// <summary>
    /// If the weapon cannot be used, only a warning is logged. For a drag button over the
    /// interface, point-click mode does not fire here (OnTap handles it), and otherwise it fires
    /// only when power is above 0. Off the interface it always fires. A successful shot switches
    /// that trajectory type out of point-click mode. Tap buttons fire with angle and power 0.
    /// </summary>
    private void OnSlotTapOrDragEnd(BaseWeaponSlotButton weaponSlot, WeaponSlotButtonEventArgs e)
    {
        if (!BattleInstance.CurrentShip.CanUseWeapon(weaponSlot.Weapon.SlotIndex))
        {
            Debug.LogWarning("Cannot use weapon " + weaponSlot.Weapon);
            return;
        }
        
        DragWeaponSlotButton dragWeaponSlotButton = weaponSlot as DragWeaponSlotButton;
        if (dragWeaponSlotButton != null)
        {
            bool shoot = false;
            if (InertialCameraManager.IsCursorOverInterfaces())
            {
                if (GetIsPointClick(dragWeaponSlotButton.ShootTrajectorySettingsType))
                {
                    shoot = false;
                }
                else
                {
                    if (dragWeaponSlotButton.CurrentPower > 0)
                    {
                        shoot = true;
                    }
                }
            }
            else
            {
                shoot = true;
            }

            if (shoot)
            {
                bool shot = BattleInstance.CurrentShip.Shoot(dragWeaponSlotButton.Index, 
                    dragWeaponSlotButton.LastAngle, dragWeaponSlotButton.LastPower);
                if (shot)
                {
                    SetIsPointClick(weaponSlot.ShootTrajectorySettingsType, false);
                }
            }
        }
        else
        {
            BattleInstance.CurrentShip.Shoot(weaponSlot.Index, 0, 0);
        }
    }

    private void OnSlotPress(BaseWeaponSlotButton sender)
    {
        SetSelectedSlot(sender);
    }
    
    /// <summary>
    /// A screen tap fires only for a selected drag slot, only when the tap is not over the
    /// interface, and only in point-click mode. Angle and power are worked out from the finger
    /// position. A successful shot shows the aim effect for 0.6 s, keeps point-click mode on and
    /// saves the angle and power.
    /// </summary>
    private void OnTap(Vector2 fingerPos, int tapCount)
    {
        DragWeaponSlotButton weaponSlot = SelectedSlot as DragWeaponSlotButton;
        if (weaponSlot == null)
        {
            return;
        }
        if (InertialCameraManager.IsPosOverInterfaces(fingerPos))
        {
            return;
        }

        if (GetIsPointClick(weaponSlot.ShootTrajectorySettingsType))
        {
            weaponSlot.CalculateCurrentShotValuesForPointClick(fingerPos, weaponSlot.Weapon.Type);
            bool shot = BattleInstance.CurrentShip.Shoot(weaponSlot.Index, weaponSlot.CurrentAngle, weaponSlot.CurrentPower);
            if (shot)
            {
                _aimEffect.position = UICamera.currentCamera.ScreenToWorldPoint(fingerPos);
                _aimEffect.gameObject.SetActive(true);
                Invoke("DisableAimEffect", 0.6f);
                SetIsPointClick(weaponSlot.ShootTrajectorySettingsType, true);
                weaponSlot.SaveAnglePower();
            }

        }
    }

    private void DisableAimEffect()
    {
        _aimEffect.gameObject.SetActive(false);
    }

    private int SelectedSlotInd;
    
    /// <summary>
    /// Hides the highlight of every slot, records the selected slot's position in _weaponSlots, and
    /// then switches its highlight back on. SelectedSlotInd stays 0 until a slot is pressed.
    /// </summary>
    private void SetSelectedSlot(BaseWeaponSlotButton selectedWeaponSlot)
    {
        int sectedInd = 0;
        WeaponSlotWidgets weaponSlotWidget = selectedWeaponSlot.GetComponent<WeaponSlotWidgets>();
        foreach (GameObject weapSlot in _weaponSlots)
        {
            if (weapSlot != null && weapSlot != selectedWeaponSlot)
            {
                weapSlot.GetComponent<WeaponSlotWidgets>().highlight.gameObject.SetActive(false);
            }

            if (weaponSlotWidget != null && weaponSlotWidget.gameObject == weapSlot)
            {
                SelectedSlotInd = sectedInd;
            }
            sectedInd++;
        }

        weaponSlotWidget.highlight.gameObject.SetActive(true);
        SelectedSlot = selectedWeaponSlot;
    }

    public BaseWeaponSlotButton SelectedSlot { get; private set; }

    [SerializeField]
    private GameObject _controllingGUIParent;
    public GameObject _retreatParent;
    public UILabel _retreatLabel;

    void Update()
    {
        if (BattleInstance.CurrentShip == null)
        {
            return;
        }

        // Buttons that became empty are dropped and no longer updated. The others are dimmed
        // whenever their weapon cannot be used.
        for (int i = 0; i < _weaponSlotButtons.Count; ++i)
        {
            if (_weaponSlotButtons[i] != null)
            {
                if (_weaponSlotButtons[i].IsEmpty)
                {
                    _weaponSlotButtons[i] = null;
                }
                else
                {
                    _weaponSlotButtons[i].IsDimmed = !BattleInstance.CurrentShip.CanUseWeapon(i);
                }
            }
        }

        _healthBar.fillAmount = BattleInstance.CurrentShip.View.ShownHP / _fullHp;
        _healthLabel.text = BattleInstance.CurrentShip.View.ShownHP.ToString();

        if (AppGlobalVariables.ForSmartphones)
        {
            // On smartphones the HUD is scaled inversely to camera distance. A camera z of -600
            // gives 1200 / 600 / 2 = 1, while -300 gives 2, which is clamped to 1.6. This relies
            // on _transform having been cached by Init.
            float dist = 1200f / Math.Abs(BattleView.Instance.BattleCamera.transform.localPosition.z) / 2f;
            _transform.localScale = Vector3.one * Mathf.Clamp(dist, 0, 1.6f);
        }
        if (SelectedSlotInd >= 0 && SelectedSlotInd < AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount)
        {
            // The arrow is green only when the selected weapon is usable and also off cooldown.
            SetDraggingArrowColor(BattleInstance.CurrentShip.CanUseWeapon(SelectedSlotInd) && BattleInstance.CurrentShip.CanUseWeaponByCooldown(SelectedSlotInd));
        }
    }

    /// <summary>
    /// Skipped during replays. Each slot's tutorial showable and blinker are named after the weapon
    /// type, or after "NONE" plus the slot index when the slot is empty. This assumes
    /// _tutorialBlinkers lines up index for index with _weaponSlots.
    /// </summary>
    public void OnBattleAwaken()
    {
        if (BattleRepeatController.ReplayIsPlaying)
        {
            return;
        }

        gameObject.SetActive(true);
        _anglePowerPanel.gameObject.SetActive(true);
        for (int s = 0; s < _weaponSlots.Count; s++)
        {
            var weaponSlot = _weaponSlots[s];
            TutorialShowableControl tsc = weaponSlot.GetComponent<TutorialShowableControl>();
            if (tsc != null)
            {
                var weapon = BattleInstance.Instance.shipManager.CurrentShip.WeaponManager[s];

                if (weapon != null)
                {
                    string typeName = Entity.EntityTypeToName(weapon.Type);
                    tsc.SetShowableName("WEAPON_SLOT_" + typeName);
                    _tutorialBlinkers[s].SetShowableName("BLINKER_SLOT_" + typeName);
                }
                else
                {
                    tsc.SetShowableName("WEAPON_SLOT_NONE_" + s);
                    _tutorialBlinkers[s].SetShowableName("BLINKER_SLOT_NONE_" + s);
                }
            }
        }
    }

    public void Destroy()
    {
        // Only deactivates the HUD object; it is not destroyed.
        gameObject.SetActive(false);
    }

    private void Battle_Inited()
    {
        if (BattleRepeatController.ReplayIsPlaying)
        {
            return;
        }
        gameObject.SetActive(true);
    }

    public void ActivateShipGui()
    {
        Battle_Inited();

        foreach (GameObject weaponSlot in _weaponSlots)
        {
            weaponSlot.GetComponent<WeaponSlotWidgets>().weaponIco.MakePixelPerfect();
            // Each weapon icon is first set to its pixel size and then clamped relative to 59 x
            // 59.
            NGUIUtils.ClampSpriteScaleRelatively(weaponSlot.GetComponent<WeaponSlotWidgets>().weaponIco, 59, 59);
        }
        UpdateHotkeys();
    }

    public void Battle_GameOver()
    {
        Destroy();
    }

    public void EnableControllingGUI(bool enabled)
    {
        _controllingGUIParent.SetActive(enabled);
    }
    
    /// <summary>
    /// OnTap is subscribed to FingerGestures only while the object is enabled, and it is removed in
    /// OnDisable.
    /// </summary>
    void OnEnable()
    {
        FingerGestures.OnTap += OnTap;
    }

    void OnDisable()
    {
        FingerGestures.OnTap -= OnTap;
    }

    private Transform _transform;
    private void Init()
    {
        // Resets scale and health color, caches the transform used by Update, enables the
        // controls, and hides the dispel and retreat widgets.
        transform.localScale = Vector3.one;
        _healthBar.color = Color.green;

        _transform = transform;
        EnableControllingGUI(true);
        DispelSprite.SetActive(false);
        _retreatParent.gameObject.SetActive(false);
    }

    public void Init(ShipBase currentShip)
    {
        // Order matters here. SetCurrentWeaponManager reads BattleInstance.CurrentShip rather than
        // the parameter, and ActivateShipGui needs the weapon manager it sets up for the hotkeys.
        Init();

        SetCurrentWeaponManager();
        _autoPositionPanel.shipRootTransform = currentShip.transform;
        gameObject.SetActive(true);
        ActivateShipGui();
    }

    public void UpdateHotkeys()
    {
        bool hotkeysShown = GraphicsSettingBehaviour.HotkeysShown;

        // Hotkeys are always hidden in replays, and they are only initialised once a weapon
        // manager exists.
        if (BattleRepeatController.ReplayIsPlaying)
        {
            hotkeysShown = false;
        }

        _hotkeys.gameObject.SetActive(hotkeysShown);
        if (hotkeysShown && _currentWeaponManager != null)
        {
            _hotkeys.Init(_currentWeaponManager.Weapons);
        }
    }
}
