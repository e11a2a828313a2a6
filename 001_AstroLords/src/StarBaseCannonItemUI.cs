/*
 * Renders one starbase cannon slot. Init fills in the static visuals from a read-only cannon
 * model, and Update polls that model every frame. Update switches between the repair controls of a
 * broken cannon and the weapon or level-requirement view of a working one. Start subscribes the
 * weapon click, repair click and drop handlers, and OnDestroy removes them through Destroy. Shell
 * press and drop callbacks are only kept by the four-argument Init, and the drag item is only
 * enabled there.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class StarBaseCannonItemUI : MonoBehaviour
{
    [SerializeField] GameObject _levelNeedsGO;
    [SerializeField] GameObject _weaponInfoGO;
    [SerializeField] DragDropItem _draggingItem;

    [SerializeField] UILabel _needsLevelLabel;
    [SerializeField] UISprite _cannonIcon;
    [SerializeField] UISprite _weaponIcon;
    [SerializeField] UISprite _weaponCircle;
    [SerializeField] UILabel _weaponCount;
    [SerializeField] GameObject _weaponCountFrame;
    /// <summary>
    /// Set by Init. Update and every handler dereference it, so Init is expected before the first
    /// Update.
    /// </summary>
    IReadonlyStarbaseCannonModel data;

    //repairing items
    [SerializeField] UIEventListener _weaponBtn;
    [SerializeField] UIEventListener _repairBtn;
    [SerializeField] GameObject _finishRepairingBtn;
    [SerializeField] UISlider _repairProgressbar;
    [SerializeField] UILabel _repairTimeLabel;

    long _endRepairingTime;
    long _startRepairingTime;

    System.Action<IReadonlyStarbaseCannonModel> _onShellPressed;
    System.Action<DragDropContainer, IReadonlyStarbaseCannonModel> _onShellDropped;

    /// <summary>
    /// Read fresh on every access, so it reflects the currently shown base.
    /// </summary>
    private IReadonlyStarbaseModel info { get { return BaseView2.ShownBase.Starbase; } }

    void Start()
    {
        if (_weaponBtn != null)
            _weaponBtn.onClick += OnWeaponClick;
        if (_repairBtn != null)
            _repairBtn.onClick += OnRepairClick;
        if (_draggingItem != null)
            _draggingItem.OnDrop += OnWeaponDropped;
    }

    void OnDestroy()
    {
        Destroy();
    }

    void Destroy()
    {
        if (_weaponBtn != null)
            _weaponBtn.onClick -= OnWeaponClick;
        if (_repairBtn != null)
            _repairBtn.onClick -= OnRepairClick;
        if (_draggingItem != null)
            _draggingItem.OnDrop -= OnWeaponDropped;
    }

    void Update()
    {
        if (data.broken)
        {
            _weaponBtn.gameObject.SetActive(false);
            _repairProgressbar.gameObject.SetActive(data.repairing);
            _repairBtn.gameObject.SetActive(!data.repairing && BaseView2.ShownBase.FullControl);
            _finishRepairingBtn.SetActive(data.repairing && BaseView2.ShownBase.FullControl);

            _endRepairingTime = data.GetEndRepairingTime;
            _startRepairingTime = data.GetStartRepairingTime;

            if (!data.repairing)
            {
                return;
            }
            // Remaining time is the end time minus the server tick, clamped at zero and treated as
            // milliseconds, then added to the default DateTime for formatting.
            _repairTimeLabel.text = DateUtils.getTimeDate(new System.DateTime().Add(
                new System.TimeSpan(System.Math.Max(0L, _endRepairingTime - AppGlobalVariables.ServerTick) * System.TimeSpan.TicksPerMillisecond)));
            // Progress is elapsed time over total time, clamped to 0..1. For example, start 1000,
            // end 5000 and tick 3000 give 2000/4000 = 0.5.
            long curTime = AppGlobalVariables.ServerTick - _startRepairingTime;
            long workTime = _endRepairingTime - _startRepairingTime;
            _repairProgressbar.sliderValue = Mathf.Clamp01((float) curTime/workTime);
        }
        else
        {
            _weaponBtn.gameObject.SetActive(true);
            _repairProgressbar.gameObject.SetActive(false);
            _repairBtn.gameObject.SetActive(false);
            _finishRepairingBtn.SetActive(false);
            
            // Exactly one of these shows. For example, starbase level 3 with accessibleLevel 5
            // shows the level requirement, while level 5 or above shows the weapon info.
            _levelNeedsGO.SetActive(info.Level < data.accessibleLevel);
            _weaponInfoGO.SetActive(info.Level >= data.accessibleLevel);
        }
    }

    public void Init(IReadonlyStarbaseCannonModel cannonData)
    {
        data = cannonData;

        _needsLevelLabel.text = AstroLordsLocalization.getValue("STARBASE_ACCESSIBLE_LEVEL_TITLE") + cannonData.accessibleLevel;

        // An empty type or a zero quantity both show the clear slot icon.
        if (cannonData.weaponType == EntityType.None || cannonData.quantity == 0)
        {
            _weaponIcon.spriteName = "icon_slot_clear";
        }
        else
        {
            _weaponIcon.spriteName = AtlasManager.GetEntityPicName(cannonData.weaponType, true);
        }

        // A quantity of -1 hides the count and its optional frame; any other value is printed.
        if (cannonData.quantity == -1)
        {
            _weaponCount.gameObject.SetActive(false);
            if (_weaponCountFrame != null)
            {
                _weaponCountFrame.SetActive(false);
            }
        }
        else
        {
            _weaponCount.text = cannonData.quantity.ToString();
        }

        _cannonIcon.spriteName = cannonData.Ico;
        _cannonIcon.MakePixelPerfect();
        // sector indexes kQuarterColors to pick the weapon ring's sprite.
        _weaponCircle.spriteName = HangarConstants.kQuarterColors[cannonData.sector];

        // Resetting the callbacks and disabling dragging here means a re-Init without callbacks
        // drops any set by an earlier call.
        _onShellPressed = null;
        _onShellDropped = null;

        _draggingItem.enabled = false;
    }

    public void Init(IReadonlyStarbaseCannonModel cannonData, bool callbacksEnabled, System.Action<IReadonlyStarbaseCannonModel> onShellPressed, System.Action<DragDropContainer, IReadonlyStarbaseCannonModel> onShellDropped)
    {
        Init(cannonData);

        // Callbacks and dragging are enabled only for a loaded cannon, so quantity 0 leaves them
        // off even when callbacksEnabled is true.
        if (cannonData.quantity > 0 && callbacksEnabled)
        {
            _onShellPressed = onShellPressed;
            _onShellDropped = onShellDropped;

            _draggingItem.enabled = true;
        }
    }

    public void OnClick()
    {
        StarbaseEquipmentInfoPopup.Show(data);
    }

    void OnWeaponClick(GameObject sender)
    {
        // Clicking an empty slot does nothing. Otherwise a registered callback takes the place of
        // the default weapon info popup.
        if (data.weaponType == EntityType.None || data.quantity == 0)
        {
            return;
        }

        if (_onShellPressed != null)
        {
            _onShellPressed(data);
        }
        else
        {
            WeaponInfoPopup.Show(data.weaponType, data.quantity, 
                                 BaseView2.ShownBaseId, BaseView2.ShownBase.Starbase.Id, true, BaseView2.ShownPlayer.Id);
        }
    }

    void OnWeaponDropped(DragDropContainer target)
    {
        // Returns the dragged item to this slot at zero offset and marks the parent as changed for
        // NGUI before reporting the drop target.
        _draggingItem.transform.SetParent(transform);
        _draggingItem.transform.localPosition = Vector3.zero;
        NGUITools.MarkParentAsChanged(_draggingItem.gameObject);

        if (_onShellDropped != null)
        {
            _onShellDropped(target, data);
        }
    }

    void OnRepairClick(GameObject sender)
    {
        // Repair and finish-repair actions only work with full control of the shown base.
        if (!BaseView2.ShownBase.FullControl)
        {
            return;
        }
        StarbaseEquipmentRepairPopup.Show(data);
    }

    void OnFinishRepairingClick()
    {
        if (!BaseView2.ShownBase.FullControl)
        {
            return;
        }
        HangarUiController.OnFinishCannonRepairing(data, BasesService.instance.CurrentBase.id);
    }
}
