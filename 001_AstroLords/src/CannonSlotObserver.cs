/*
 * Drives one starbase cannon slot in the hangar UI from a StarbaseCannonModel. Each data change
 * builds a new ShipSlot for both drag items. When the model carries repair requirement info, the
 * same change also sets which of the normal, damaged and empty-slot widgets are visible and
 * colours them by sector. While the component is enabled it listens to the once-a-second timer,
 * and OnUpdate then moves the repair countdown and progress bar forward using the start and end
 * times that DataHasChanged cached.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain;
using AstroLords.Hangar;
using AstroLords.Player;
using AstroLords.UI;
using System;
using UnityEngine;

public class CannonSlotObserver : BaseRecursiveDataTypeObserverBehaviour<StarbaseCannonModel>
{
	[SerializeField]
	private GameObject _repairButton;

	[SerializeField]
	private GameObject _plusObject;

	[SerializeField]
	private DragDropSlotItem _dragItem;

	[SerializeField]
	private DragDropSlotItem _dragItemDamagedCannon;

	[SerializeField]
	private UISlider _repaitProgressbar;

	[SerializeField]
	private GameObject _repairNowButton;

	[SerializeField]
	private UISprite _emptySlotCircleSprite;

	[SerializeField]
	private UISprite _emptySlotCircleBubble;

	[SerializeField]
	private UILabel _repairTimeLabel;

	[SerializeField]
	private GameObject _quantityObject;

	[SerializeField]
	private GameObject _quantityObjectDamagedCannon;

	[SerializeField]
	private UILabel _needsLevelLabel;

	/// <summary>
	/// Rebuilt on every data change and handed to both drag items, so they share one slot object.
	/// </summary>
	private ShipSlot _storageSlot;

	/// <summary>
	/// Repair window in server ticks. It is copied from the model only while the cannon is broken
	/// and repairing, and OnUpdate reads it between data changes.
	/// </summary>
	private long _endRepairingTime;

	private long _startRepairingTime;

	public ShipSlot storageSlot
	{
		get
		{
			return this._storageSlot;
		}
	}

	/// <summary>
	/// The timer subscription is added here and removed in OnDisable and Dealloc, so the countdown
	/// only ticks while the slot is enabled.
	/// </summary>
	public override void OnEnable()
	{
		SingleTimer.Instance.OnceASecond += new Action(this.OnUpdate);
		base.OnEnable();
	}

	public override void OnDisable()
	{
		SingleTimer.Instance.OnceASecond -= new Action(this.OnUpdate);
		base.OnDisable();
	}

	protected override void DataHasChanged(string key, StarbaseCannonModel data)
	{
		base.DataHasChanged(key, data);
		this._needsLevelLabel.text = AstroLordsLocalization.getValue("STARBASE_ACCESSIBLE_LEVEL_TITLE") + data.accessibleLevel;
		// The level label and the new slot are set before the early return below, so they refresh
		// even when the model has no repair info.
		this._storageSlot = new ShipSlot(new ShipWeaponInfo(data.weaponType, data.index, data.quantity), HangarUiController.Instance.IsStarBaseObserv);
		this._storageSlot.CannonLevel = data.accessibleLevel;
		this._dragItem.Slot = this._storageSlot;
		this._dragItemDamagedCannon.Slot = this._storageSlot;
		// Without repair requirement info, widget visibility keeps whatever state it already had.
		if (data.repairRequirementInfo == null)
		{
			return;
		}
		// Defaults for a working cannon: the normal drag item and plus marker are shown, repair
		// widgets are hidden, and the quantity badge appears only when ammo is loaded.
		this._repaitProgressbar.gameObject.SetActive(false);
		this._repairNowButton.SetActive(false);
		this._repairButton.SetActive(false);
		this._needsLevelLabel.gameObject.SetActive(false);
		this._dragItem.gameObject.SetActive(true);
		this._dragItemDamagedCannon.gameObject.SetActive(false);
		this._quantityObject.SetActive(data.quantity > 0);
		this._quantityObjectDamagedCannon.SetActive(false);
		this._plusObject.SetActive(true);
		// The colour circle appears only once the current starbase level reaches the slot's
		// accessible level; for example, a level 5 slot on a level 4 base shows none. The sector
		// value indexes both the colour table and the icon table.
		this._dragItem.ObjColorCircle.SetActive(data.accessibleLevel <= BindingHangarModel.Instance.CurrentStarBase.Level);
		this._dragItemDamagedCannon.ObjColorCircle.SetActive(data.accessibleLevel <= BindingHangarModel.Instance.CurrentStarBase.Level);
		NGUIUtils.setSpriteByName(this._dragItem.ObjColorCircle, HangarConstants.kQuarterColors[data.sector]);
		NGUIUtils.setSpriteByName(this._dragItemDamagedCannon.ObjColorCircle, HangarConstants.kQuarterColors[data.sector]);
		this._emptySlotCircleSprite.spriteName = HangarConstants.kQuarterIcons[data.sector];
		this._emptySlotCircleBubble.spriteName = HangarConstants.kQuarterColors[data.sector];
		// A broken cannon switches to the damaged drag item and badge, which appear only when
		// quantity is above zero, and hides the plus marker.
		if (data.broken)
		{
			this._dragItem.gameObject.SetActive(false);
			this._dragItemDamagedCannon.gameObject.SetActive(data.quantity > 0);
			this._quantityObject.SetActive(false);
			this._quantityObjectDamagedCannon.SetActive(data.quantity > 0);
			this._plusObject.SetActive(false);
			if (data.repairing)
			{
				this._repaitProgressbar.gameObject.SetActive(true);
				this._repairNowButton.SetActive(true);
				this._repairButton.SetActive(false);
				this._endRepairingTime = data.GetEndRepairingTime;
				this._startRepairingTime = data.GetStartRepairingTime;
			}
			else
			{
				this._repaitProgressbar.gameObject.SetActive(false);
				this._repairNowButton.SetActive(false);
				// Not yet repairing: the repair button is offered only when the shown base grants
				// full control.
				this._repairButton.SetActive(BaseView2.ShownBase.FullControl);
			}
		}
	}

	public override void Dealloc()
	{
		SingleTimer.Instance.OnceASecond -= new Action(this.OnUpdate);
		base.Dealloc();
	}

	/// <summary>
	/// Stops once the end tick has passed. Otherwise the label shows end time minus the shown time,
	/// and the bar shows elapsed over total ticks; for example, start 1000, end 1600 and now 1300
	/// give 0.5.
	/// </summary>
	private void OnUpdate()
	{
		if (!this.GetData.repairing || this._endRepairingTime < AppUtils.serverTick)
		{
			return;
		}
		this._repairTimeLabel.text = DateUtils.getTimeDate(new DateTime().Add(DateUtils.Substract(AppUtils.dateByTimestamp(this._endRepairingTime), AppGlobalVariables.ShownTime)));
		long elapsed = AppUtils.serverTick - this._startRepairingTime;
		long duration = this._endRepairingTime - this._startRepairingTime;
		this._repaitProgressbar.sliderValue = Mathf.Clamp01((float)elapsed / (float)duration);
	}
}
