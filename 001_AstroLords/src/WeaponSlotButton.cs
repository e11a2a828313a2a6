/*
 * Base class for the battle HUD's weapon slot buttons. SetWeapon binds a ship and a weapon and
 * subscribes to the weapon's used event. From then on, Update polls the slot hotkeys, grows the
 * icon as the cooldown runs out, and refreshes the frame, dimmer, ammo count and drone-limit
 * marker. Subclasses supply the reaction to this slot's hotkey and to other input.
 * InputInChatInProgress is a single static flag, shared by all buttons, that switches hotkey
 * polling off.
 */
using System;
using AstroLords.Battle;
using Assets.Scripts.AstroLords.Config;
using Battle;
using Battle.Weapons;
using UnityEngine;
using ShellConfig = Battle.Weapons.ShellConfig;

/// <summary>
/// Carries an angle and power pair as event data.
/// </summary>
public class WeaponSlotButtonEventArgs : EventArgs
{
    public readonly int angle;
    public readonly int power;
    
    public WeaponSlotButtonEventArgs(int angle, int power)
    {
        this.angle = angle;
        this.power = power;
    }
}

public abstract class BaseWeaponSlotButton : MonoBehaviour
{
    public int Index { get; set; }
    public bool IsEmpty { get; private set; }

    public bool IsDimmed = false;
    
    protected bool _isOver;
    protected UISprite _widget;
    private UILabel _lbl;
    private WeaponSlotWidgets _widgets;
    private ShipBase _ship;
    private bool _weaponUsed = false;

    public abstract event OnWeaponSlotButton onTap;

    private static bool _inputInChatInProgress;

    public virtual ShellConfig.ShootTrajectorySettingsType ShootTrajectorySettingsType
    {
        get
        {
            return ShellConfig.ShootTrajectorySettingsType.None;
        }
    }
    public Weapon Weapon { get; private set; }

    private Vector3 _cooldownLocalScale;
    private Vector3 _weaponIcoLocalScale;
    private Vector3 _targetScale;

	void Awake()
	{
        // Each button's Awake resets the shared chat flag, so the flag starts cleared whenever
        // slots are created.
        InputInChatInProgress = false;
        _widgets = GetComponent<WeaponSlotWidgets>();
        _cooldownLocalScale = _widgets.cooldown.transform.localScale;
        _weaponIcoLocalScale = _widgets.weaponIco.transform.localScale;
        _targetScale = _weaponIcoLocalScale;
	}
	
    public void SetWeapon(ShipBase ship, Weapon weapon)
    {
        _ship = ship;

        _weaponUsed = false;

        IsEmpty = false;
        
        _widget = GetComponent<WeaponSlotWidgets>().weaponIco;
        _widget.enabled = true;

        weapon.used += VisualizeCooldown;

        IsEmpty = weapon.Ammo == 0;

        Weapon = weapon;
        _widget.spriteName = AtlasManager.GetShellIcon(weapon.Type);

        if (weapon.Type == EntityType.Move || weapon.Type == EntityType.Bazooka || weapon.Type == EntityType.Shield)
        {
            GetComponent<WeaponSlotWidgets>().ammoFrame.enabled = false;
            GetComponent<WeaponSlotWidgets>().ammoCount.enabled = false;
        }
    }

    protected virtual void Update()
    {
        UpdateInput();
        UpdateScaling();

        // While the cooldown runs, the frame and dimmer are hidden. Once it ends, the frame
        // returns, the dimmer follows IsDimmed and the cooldown overlay is hidden.
        if (Weapon.CooldownEnd - AppGlobalVariables.ServerTick > 0)
        {
            _widgets.dimmer.SetActive(false);
            _widgets.weaponIcoFrame.gameObject.SetActive(false);
        }
        else
        {
            _widgets.weaponIcoFrame.gameObject.SetActive(true);
           _widgets.dimmer.SetActive(IsDimmed);
           _widgets.cooldown.gameObject.SetActive(false);
        }

        if (Weapon.Ammo > 0)
        {
            _widgets.ammoCount.text = Weapon.Ammo.ToString();
            _widgets.ammoCount.color = Color.white;

            // If a non-drone weapon has fewer rounds than one shot needs, the count turns red and
            // a full cooldown overlay covers the icon.
            if (Weapon.Ammo < Weapon.RoundsPerShot && !ShellConfig.IsDroneShell(Weapon.Type))
            {
                _widgets.ammoCount.color = Color.red;
                LockWeapon();
            }
        }
        else if (Weapon.Ammo == 0 && !_weaponUsed)
        {
            VisualizeCooldown();
        }

        // SetActive is called only when the marker's state disagrees with the condition.
        if (ShellConfig.CanUseWeaponBySpecialConditions(_ship, Weapon.Type) == _widgets.droneLimit.gameObject.activeSelf)
        {            
            _widgets.droneLimit.gameObject.SetActive(!ShellConfig.CanUseWeaponBySpecialConditions(_ship, Weapon.Type));
        }
    }

    public static bool InputInChatInProgress
    {
        get { return _inputInChatInProgress; }
        set { _inputInChatInProgress = value; }
    }

    private bool[] pressedWeaponSlotHotkeys = new bool[AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount];
    private void UpdateInput()
    {
        if (InputInChatInProgress)
            return;

        bool one_pressed = false;
        // The scan stops at the first slot whose key went down this frame, so only that slot's
        // entry is true. If that slot is this button's Index, the button reacts as pressed.
        // Another slot's key, or a held right mouse button, counts as other input. Index must be
        // below WeaponSlotsCount.
        for (int i = 0; i < AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount; ++i)
        {
            pressedWeaponSlotHotkeys[i] = false;
            KeyCode keyCode = AstroLords.Battle.ShootingHotkeys.GetHotkeysBySlot(i);

            if (AstroInput.GetKeyDown(keyCode))
            {
                pressedWeaponSlotHotkeys[i] = true;
                one_pressed = true;
                break;
            }
        }

        if (pressedWeaponSlotHotkeys[Index])
        {            
            OnButtonKeyPressed();
        }
        else if(one_pressed || AstroInput.GetMouseButton(1))
        {
            OnOtherButtonKeyPressed();
        }
    }

	private void LockWeapon()
	{
        var icon = _widgets.cooldown;
        icon.gameObject.SetActive(true);
        icon.fillAmount = 1f;
	}
	
	private void StartCooldown()
	{		
		_widgets.cooldown.gameObject.SetActive(true);
        _targetScale = _weaponIcoLocalScale;
	}
	
	/// <summary>
	/// Runs on the weapon's used event and from Update when ammo is 0. An empty weapon marks the
	/// slot empty and deactivates the whole button, which also stops its Update.
	/// </summary>
	private void VisualizeCooldown()
	{		
		if (Weapon.Ammo == 0)
        {
            _weaponUsed = true;
            IsEmpty = true;
            gameObject.SetActive(false);
            return;
        }

        StartCooldown();
	}

    protected abstract void OnButtonKeyPressed();
    protected abstract void OnOtherButtonKeyPressed();

    private void UpdateScaling()
    {
        // f is the fraction of the cooldown that has elapsed. For example, Cooldown 100 with 25
        // ticks left gives f = 0.75, so the icon and overlay are drawn at 75% of the target scale.
        // After the cooldown, f clamps to 1.
        var f = Mathf.Clamp01(1 - ((float)(Weapon.CooldownEnd - AppGlobalVariables.ServerTick) / (float)(Weapon.Cooldown)));
        _widgets.weaponIco.transform.localScale = Vector3.Lerp(Vector3.zero, _targetScale, f);
        _widgets.cooldown.transform.localScale = _widgets.weaponIco.transform.localScale;
    }
}
