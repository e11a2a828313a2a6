/*
 * Shows one weapon slot button: icon, slot bubble, ammo count, cooldown fill, selection mark and
 * short alert blinks. Show binds a Weapon and slot index, rotates the button along an arc and
 * names its tutorial hooks; Update then polls the weapon and the current ship every frame. Alerts
 * start when a Show*Alert method sets a timer to AlertBlinkDuration, and UpdateAlert keeps each
 * alert visible until its timer runs out. ContainsCollider tells callers whether a hit collider
 * belongs to this button.
 */
using System.Collections.Generic;
using AstroLords.Tutorial;
using Battle;
using Battle.Weapons;
using UnityEngine;

public class BattleWeaponButtonView : MonoBehaviour
{
    /// <summary>
    /// Seconds each alert stays visible after it is triggered.
    /// </summary>
    public const float AlertBlinkDuration = .1f;

    [SerializeField] private GameObject _weaponExistsParent;
    [SerializeField] private UISprite _weaponIco;
    [SerializeField] private UISprite _weaponBubble;
    [SerializeField] private UISprite _weaponBubble2;
    [SerializeField] private UILabel _weaponsCount;
    [SerializeField] private GameObject _weaponsCountParent;
    [SerializeField] private GameObject _selectionParent;
    [SerializeField] private GameObject _cooldownAlertParent;
    [SerializeField] private GameObject _cooldownParent;
    [SerializeField] private Transform _cooldownScalableParent;
    [SerializeField] private GameObject _otherRestrictions;
    [SerializeField] private GameObject _otherRestrictionsAlert;
    [SerializeField] private GameObject _shotSuccessAlert;
    [SerializeField] private Transform _rotatableParent;
    [SerializeField] private Collider _moveCollider;
    [SerializeField] private List<Collider> _colliders;
    [SerializeField] private TutorialShowableControl _showable;
    [SerializeField] private TutorialShowableControl _blinkerShowable;

    /// <summary>
    /// Read in Awake from the same GameObject.
    /// </summary>
    private DraggableInterface _draggableInterface;

    private Weapon _weapon;
    private int _slotInd;
    private float _cooldownAlertRemainingTime;
    private float _otherRestrictionsAlertRemainingTime;
    private float _shotSuccessAlertRemainingTime;

    public DraggableInterface DraggableInterface
    {
        get { return _draggableInterface; }
    }

    void Awake()
    {
        _draggableInterface = GetComponent<DraggableInterface>();
    }

    public void Show(Weapon weapon, int slotInd)
    {
        _slotInd = slotInd;
        _weapon = weapon;

        if (_rotatableParent != null)
        {
            // Buttons fan out along an arc: slot 0 sits at -15 degrees, slot 1 at -45 and slot 2
            // at -75.
            const float firstAngle = -15f;
            const float difAngle = -30f;
            _rotatableParent.transform.localEulerAngles = new Vector3(0f, 0f, firstAngle + difAngle*slotInd);
        }
        // An empty slot hides the weapon content, but the bubble and tutorial names are still set
        // from the slot index.
        if (_weapon == null)
            _weaponExistsParent.SetActive(false);
        else
        {
            _weaponExistsParent.SetActive(true);
            _weaponIco.spriteName = AtlasManager.GetShellIcon(_weapon.Type);
            UpdateSelected();
            UpdateCooldown();
        }
        _weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(slotInd);
        if (_weaponBubble2 != null)
            _weaponBubble2.spriteName = _weaponBubble.spriteName;

        InitTutorialShowables();
    }

    /// <summary>
    /// Tutorial names use the weapon type name, or "NONE_" plus the slot index for an empty slot,
    /// so each empty slot gets its own name.
    /// </summary>
    private void InitTutorialShowables()
    {
        if (_showable != null)
        {
            if (_weapon != null)
            {
                var weaponName = Entity.EntityTypeToName(_weapon.Type);
                _showable.SetShowableName("WEAPON_SLOT_" + weaponName);
            }
            else
            {
                _showable.SetShowableName("WEAPON_SLOT_NONE_" + _slotInd);
            }
        }
        if (_blinkerShowable != null)
        {
            if (_weapon != null)
            {
                var weaponName = Entity.EntityTypeToName(_weapon.Type);
                _blinkerShowable.SetShowableName("BLINKER_SLOT_" + weaponName);
            }
            else
            {
                _blinkerShowable.SetShowableName("BLINKER_SLOT_NONE_" + _slotInd);
            }
        }
        var weaponType = _weapon != null ? _weapon.Type : EntityType.None;
        TutorialControl.SetTutorialControlName(Entity.EntityTypeToName(weaponType), transform);
    }

    public void OnClick()
    {
    }

    void Update()
    {
        if (_weapon == null)
            return;
        UpdateAlerts();
        UpdateCount();
        UpdateCooldown();
    }

    /// <summary>
    /// Ammo of -1 hides the count. Ammo below RoundsPerShot hides the whole weapon content, and
    /// only Show turns it back on.
    /// </summary>
    private void UpdateCount()
    {
        if (_weapon.Ammo == -1)
            _weaponsCountParent.SetActive(false);
        else if (_weapon.Ammo < _weapon.RoundsPerShot)
            _weaponExistsParent.SetActive(false);
        else
        {
            _weaponsCountParent.SetActive(true);
            _weaponsCount.text = _weapon.Ammo.ToString();
        }
    }

    public void ShowNotFinishedCooldownAlert()
    {
        _cooldownAlertRemainingTime = AlertBlinkDuration;
    }

    public void ShowOtherRestrictionsAlert()
    {
        _otherRestrictionsAlertRemainingTime = AlertBlinkDuration;
    }

    public void ShowShotSuccessAlert()
    {
        _shotSuccessAlertRemainingTime = AlertBlinkDuration;
    }

    /// <summary>
    /// Alerts advance only while a controlled ship exists; the restriction overlay follows the
    /// ship's special conditions for this slot.
    /// </summary>
    private void UpdateAlerts()
    {
        if (BattleInstance.CurrentShip == null)
            return;
        _cooldownAlertRemainingTime = UpdateAlert(_cooldownAlertParent, _cooldownAlertRemainingTime);
        _otherRestrictionsAlertRemainingTime = UpdateAlert(_otherRestrictionsAlert, _otherRestrictionsAlertRemainingTime);
        _shotSuccessAlertRemainingTime = UpdateAlert(_shotSuccessAlert, _shotSuccessAlertRemainingTime);
        _otherRestrictions.SetActive(!BattleInstance.CurrentShip.CanUseWeaponBySpecialConditions(_weapon.SlotIndex));
    }

    /// <summary>
    /// Returns the decremented time and shows the alert while the value is positive. Example: 0.1
    /// seconds at 0.016 per frame keeps it visible for 7 frames and hides it on the 8th.
    /// </summary>
    public static float UpdateAlert(GameObject alert, float remainingTime)
    {
        if (remainingTime > 0f)
        {
            remainingTime -= Time.deltaTime;
            alert.SetActive(true);
        }
        else
            alert.SetActive(false);
        return remainingTime;
    }

    public void UpdateSelected()
    {
        _selectionParent.SetActive(_slotInd == ShipControllingGUI.SelectedSlotIndex);
    }

    /// <summary>
    /// Fill is 1 minus the share of cooldown left, clamped to 0..1: a 2000 cooldown with 500 left
    /// gives scale 0.75. The bubble shows only once the time left is negative, and the shade shows
    /// while on cooldown, without enough energy, or with no controlled ship.
    /// </summary>
    private void UpdateCooldown()
    {
        if (_weapon == null)
            return;
        var cooldownLeft = _weapon.CooldownEnd - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
        var cooldownK = Mathf.Clamp01(1f - cooldownLeft/(float) _weapon.Cooldown);
        _cooldownScalableParent.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, cooldownK);

        _weaponBubble.gameObject.SetActive(cooldownLeft < 0);
        if (_weaponBubble2 != null)
            _weaponBubble2.gameObject.SetActive(cooldownLeft < 0); 
        var onCooldown = cooldownLeft >= 0;
        var notEnoughEnergy = BattleInstance.CurrentShip == null || !BattleInstance.CurrentShip.CanUseWeaponByEnergy(_weapon.SlotIndex);
        _cooldownParent.SetActive(onCooldown || notEnoughEnergy);
    }

    /// <summary>
    /// The move collider counts only when the bound weapon is of type Move; the listed colliders
    /// always count.
    /// </summary>
    public bool ContainsCollider(Collider collider)
    {
        foreach (var trigger in _colliders)
        {
            if (trigger == collider)
                return true;
        }
        if (_weapon != null && _weapon.Type == EntityType.Move && _moveCollider==collider)
        {
            return true;
        }
        return false;
    }
}
