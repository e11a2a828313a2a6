/*
 * Popup for moving shells or minibots between base stock and a ship's weapon slot, its minibot
 * bay, or a starbase cannon. Show opens the popup and calls Init with a WeaponTransaction: the
 * sign of maxQuantity picks the direction, its size caps the amount, and a null captain marks a
 * starbase transaction. The slider, text input and accelerating plus/minus buttons all pass
 * through GetCountConsideringVolleyFire, which snaps the amount so the slot ends on a multiple of
 * the volley count, and then UpdateCounts, which clamps the amount and refreshes the labels.
 * PerformTransactionClick closes the popup and sends the matching request.
 */
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Tutorial;
using AstroLords.UI.Hangar;
using Battle.Weapons;
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponTransactionView : MonoBehaviour
{
	/// <summary>
	/// Seconds the slider waits after the last count change before it moves; see
	/// UpdateSliderWithDelay.
	/// </summary>
	private const float UpdateSliderDuration = 0.3f;

	private WeaponTransactionView.WeaponTransaction _transaction;

	[SerializeField]
	private List<GameObject> _fromShipToStockUIItems;

	[SerializeField]
	private List<GameObject> _fromStockToShipUIItems;

	[SerializeField]
	private UILabel _weaponDescription;

	[SerializeField]
	private UILabel _weaponName;

	[SerializeField]
	private UISprite _weaponIco;

	[SerializeField]
	private UISprite _weaponCategory;

	[SerializeField]
	private UISprite _weaponIcoSmall;

	[SerializeField]
	private ClickableWithName _weaponButton;

	[SerializeField]
	private UISprite _weaponBubble;

	[SerializeField]
	private UISprite _shipIco;

	[SerializeField]
	private GameObject _performButton;

	private LordInfo _captain;

	[SerializeField]
	private UILabel _loadedCount;

	[SerializeField]
	private UILabel _unloadedCount;

	[SerializeField]
	private UILabel _loadedDivMax;

	/// <summary>
	/// True while UpdateCounts writes the controls, so the change callbacks ignore the events those
	/// writes raise.
	/// </summary>
	private bool _programmaticalChangesEnabled;

	[SerializeField]
	private UIInput _input;

	[SerializeField]
	private UILabel _transactionCount;

	[SerializeField]
	private UISlider _slider;

	private PlusMinusWithAcceleration _plusMinusAcceleration;

	/// <summary>
	/// Countdown to the next slider sync; float.MaxValue means no sync is pending.
	/// </summary>
	private float _remainingTimeToUpdateSlider = float.MaxValue;

	[SerializeField]
	private float _plusMinusPressingStartDelay = 0.5f;

	[SerializeField]
	private float _plusMinusPressingDelayDecrease = 0.03f;

	/// <summary>
	/// Static hooks: Init raises one of the four opened events according to direction and whether
	/// minibots are moved, and Close raises OnClosed.
	/// </summary>
	public static Action OnWeaponLoadToShipOpened;

	public static Action OnWeaponUnloadFromShipOpened;

	public static Action OnMinibotsLoadToShipOpened;

	public static Action OnMinibotsUnloadFromShipOpened;

	public static Action OnClosed;

	private bool LoadingToShip
	{
		get
		{
			// Zero or positive means loading from stock onto the ship; negative means unloading.
			return this._transaction.maxQuantity >= 0;
		}
	}

	private int MaxQuantity
	{
		get
		{
			return Math.Abs(this._transaction.maxQuantity);
		}
	}

	private bool IsMinibotTransaction
	{
		get
		{
			return this._transaction.slot.weaponType == EntityType.Minibot;
		}
	}

	private EntityType ShellType
	{
		get
		{
			return this._transaction.type;
		}
	}

	private bool IsStarbaseTransaction
	{
		get
		{
			return this._captain == null;
		}
	}

	public static void Show(WeaponTransactionView.WeaponTransaction transaction, LordInfo captain)
	{
		PopUpController.Instance.showPopUp("Hangar/WeaponTransactionPopup").GetComponent<WeaponTransactionView>().Init(transaction, captain);
	}

	public void OnClosePressed()
	{
		this.Close();
	}

	/// <summary>
	/// OnClosed fires after the popup closes, including when a transaction is being performed.
	/// </summary>
	private void Close()
	{
		PopUpController.Instance.closePopup();
		if (WeaponTransactionView.OnClosed != null)
		{
			WeaponTransactionView.OnClosed();
		}
	}

	private void Update()
	{
		this._plusMinusAcceleration.Update();
		this.UpdateSliderWithDelay();
	}

	/// <summary>
	/// The perform button follows the captain's equipping permission or, for a starbase, whether
	/// the shown base belongs to the current player.
	/// </summary>
	private void Init(WeaponTransactionView.WeaponTransaction transaction, LordInfo captain)
	{
		this._captain = captain;
		if (this._captain != null)
		{
			this._performButton.SetActive(this._captain.EquippingAllowed);
		}
		else
		{
			this._performButton.SetActive(BaseView2.ShownBase.PlayerId == PlayerModel.CurrPlayer.Id);
		}
		this._transaction = transaction;
		// Starts at half the cap by integer division before the volley snapping below; for
		// example, maxQuantity -9 gives 4 to unload.
		this._transaction.quantity = this.MaxQuantity / 2;
		if (this._transaction.quantity < 0)
		{
			this._transaction.quantity = -this._transaction.quantity;
		}
		foreach (GameObject item in this._fromShipToStockUIItems)
		{
			item.SetActive(!this.LoadingToShip);
		}
		foreach (GameObject item in this._fromStockToShipUIItems)
		{
			item.SetActive(this.LoadingToShip);
		}
		if (this._weaponName != null)
		{
			this._weaponName.text = this._transaction.slot.name;
		}
		if (this._weaponDescription != null)
		{
			this._weaponDescription.text = this._transaction.slot.GetDescription(this._captain);
		}
		this._weaponIco.spriteName = this._transaction.slot.icon;
		if (this._weaponCategory != null)
		{
			this._weaponCategory.spriteName = AtlasManager.GetWeaponCategoryPicName(ShellConfig.GetWeaponCategory(this._transaction.slot.weaponType));
		}
		if (this._weaponIcoSmall != null)
		{
			this._weaponIcoSmall.spriteName = this._transaction.slot.icon;
		}
		if (this._weaponButton != null)
		{
			this._weaponButton.Init(Entity.EntityTypeToName(this._transaction.slot.weaponType));
		}
		if (this._transaction.slot.weaponType != EntityType.Minibot)
		{
			this._weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(this._transaction.slot.weaponType);
			this._weaponBubble.gameObject.SetActive(true);
		}
		else
		{
			this._weaponBubble.gameObject.SetActive(false);
		}
		if (this._captain == null)
		{
			// Starbase cannons use a 1-based icon name built from slotIndex. The ship icon is
			// scaled to 0.7 only after MakePixelPerfect, so the resize does not overwrite the
			// scale.
			this._shipIco.spriteName = string.Format("cannon{0}_icon", this._transaction.slotIndex + 1);
			this._shipIco.MakePixelPerfect();
		}
		else
		{
			this._shipIco.spriteName = AtlasManager.GetShipIcon(this._captain.ship.shipType);
			this._shipIco.MakePixelPerfect();
			this._shipIco.transform.localScale *= 0.7f;
		}
		// Slider steps map 0..MaxQuantity-1 onto quantities 1..MaxQuantity.
		this._slider.numberOfSteps = this.MaxQuantity;
		this.InitPlusMinus();
		this._transaction.quantity = this.GetCountConsideringVolleyFire(this._transaction.quantity);
		this.UpdateCounts();
		// Zero remaining time makes the next call sync the slider at once instead of after the
		// delay.
		this._remainingTimeToUpdateSlider = 0f;
		this.UpdateSliderWithDelay();
		if (this.LoadingToShip)
		{
			if (this.IsMinibotTransaction)
			{
				if (WeaponTransactionView.OnMinibotsLoadToShipOpened != null)
				{
					WeaponTransactionView.OnMinibotsLoadToShipOpened();
				}
			}
			else if (WeaponTransactionView.OnWeaponLoadToShipOpened != null)
			{
				WeaponTransactionView.OnWeaponLoadToShipOpened();
			}
		}
		else if (this.IsMinibotTransaction)
		{
			if (WeaponTransactionView.OnMinibotsUnloadFromShipOpened != null)
			{
				WeaponTransactionView.OnMinibotsUnloadFromShipOpened();
			}
		}
		else if (WeaponTransactionView.OnWeaponUnloadFromShipOpened != null)
		{
			WeaponTransactionView.OnWeaponUnloadFromShipOpened();
		}
	}

	public void OnWeaponInfoClicked()
	{
		// Ids come from the captain's base and the captain itself or, with no captain, from the
		// shown base and its starbase.
		long baseId;
		long lordOrStarBaseId;
		if (this._captain != null)
		{
			baseId = this._captain.position.BaseId;
			lordOrStarBaseId = this._captain.Id;
		}
		else
		{
			baseId = BaseView2.ShownBaseId;
			lordOrStarBaseId = BaseView2.ShownBase.Starbase.Id;
		}
		WeaponInfoPopup.Show(this._transaction.slot.weaponType, -1, baseId, lordOrStarBaseId, this._captain == null, PlayerModel.CurrPlayer.Id);
	}

	/// <summary>
	/// Amount in the ship slot, minibot bay or cannon after the transaction. The quantity is added
	/// when loading and subtracted when unloading; for example, unloading 3 from a slot holding 10
	/// gives 7.
	/// </summary>
	private int GetLoadedCount(int transactionQuantity)
	{
		transactionQuantity = ((!this.LoadingToShip) ? (-transactionQuantity) : transactionQuantity);
		if (this.IsMinibotTransaction)
		{
			return transactionQuantity + this._transaction.lord.ship.minibotCurrent;
		}
		if (!this.IsStarbaseTransaction)
		{
			return transactionQuantity + this._transaction.lord.ship.GetWeapon(this._transaction.slotIndex).quantity;
		}
		return transactionQuantity + BaseView2.ShownBase.Starbase.GetCannonByIndex(this._transaction.slotIndex).quantity;
	}

	/// <summary>
	/// Stock on the current base after the transaction, with the quantity's sign opposite to the
	/// one in GetLoadedCount.
	/// </summary>
	private int GetCountInStock(int transactionQuantity)
	{
		return ((!this.LoadingToShip) ? transactionQuantity : (-transactionQuantity)) + BaseView2.ShownPlayer.GetBaseModel(BaseService<BasesService>.instance.CurrentBase.id).EntitiesCountOnBase(this.ShellType);
	}

	private void UpdateCounts()
	{
		this._programmaticalChangesEnabled = true;
		// Clamps to 1..MaxQuantity whatever the snapping produced, then restarts the slider delay.
		this._transaction.quantity = Mathf.Clamp(this._transaction.quantity, 1, this.MaxQuantity);
		if (this._input != null)
		{
			this._input.text = this._transaction.quantity.ToString();
		}
		if (this._transactionCount != null)
		{
			this._transactionCount.text = this._transaction.quantity.ToString();
		}
		this._remainingTimeToUpdateSlider = UpdateSliderDuration;
		this._loadedCount.text = this.GetLoadedCount(this._transaction.quantity).ToString();
		this._unloadedCount.text = this.GetCountInStock(this._transaction.quantity).ToString();
		if (this._loadedDivMax != null)
		{
			this._loadedDivMax.text = string.Format("{0} / {1}", this._transaction.quantity, this.MaxQuantity);
		}
		this._programmaticalChangesEnabled = false;
	}

	private void UpdateSliderWithDelay()
	{
		this._remainingTimeToUpdateSlider -= Time.deltaTime;
		if (this._remainingTimeToUpdateSlider > 0f)
		{
			return;
		}
		// With a cap of one or less the slider is left as it is.
		if (this.MaxQuantity > 1)
		{
			this._slider.SetIntValue(this._transaction.quantity - 1);
		}
		this._remainingTimeToUpdateSlider = float.MaxValue;
	}

	public void OnCountChangedFromSlider()
	{
		if (this._programmaticalChangesEnabled)
		{
			return;
		}
		// The slider value is zero-based, hence +1. An unchanged count returns early, which also
		// absorbs the event raised when UpdateSliderWithDelay moves the slider.
		int sliderCount = this._slider.IntValue() + 1;
		if (sliderCount == this._transaction.quantity)
		{
			return;
		}
		this._transaction.quantity = this.GetCountConsideringVolleyFire(sliderCount);
		this.UpdateCounts();
	}

	public void OnCountChangedFromInput()
	{
		if (this._programmaticalChangesEnabled)
		{
			return;
		}
		// Text that does not parse as a number is replaced by the maximum.
		if (!int.TryParse(this._input.text, out this._transaction.quantity))
		{
			this._input.text = this.MaxQuantity.ToString();
			this._transaction.quantity = this.MaxQuantity;
		}
		this._transaction.quantity = this.GetCountConsideringVolleyFire(this._transaction.quantity);
		this.UpdateCounts();
	}

	/// <summary>
	/// Minibots use a volley of one. Ships use the lord's volley fire level for the shell type, and
	/// starbases use the buffed bullet factor.
	/// </summary>
	private int GetVolleyFireCount()
	{
		if (this.IsMinibotTransaction)
		{
			return 1;
		}
		if (!this.IsStarbaseTransaction)
		{
			return this._transaction.lord.GetVolleyFireLevel(this._transaction.type);
		}
		return this.GetStarbaseVolleyFireLevel(BaseView2.ShownPlayer.Id, BaseService<BasesService>.instance.CurrentBase.id, this._transaction.type);
	}

	/// <summary>
	/// Passes the weapon config's bulletFactor through BuffableInt, under predicates for this base,
	/// the starbase type, sector, category and shell, and returns the resulting value.
	/// </summary>
	public int GetStarbaseVolleyFireLevel(long playerId, long baseId, EntityType shell)
	{
		WeaponConfigInfo weaponConfig = WeaponConfigInfo.GetWeaponConfig(shell);
		PredicatesCollection predicates = new PredicatesCollection().AddBaseId((int)baseId).AddLordId((int)baseId).AddLordType(StarBaseInfo.GetStarbaseType(baseId, playerId)).AddShipType(ShipType.STARBASE).AddWeaponSectorIndex(weaponConfig.sector).AddWeaponCategory(weaponConfig.category).AddWeaponType(shell);
		return new BuffableInt(weaponConfig.GetIntProperty(WeaponConfigProperty.bulletFactor), "BULLET_FACTOR", playerId, predicates).Value;
	}

	/// <summary>
	/// Zero is raised to one first. Loading rounds the input up until the slot total is a multiple
	/// of the volley count v, and steps back by v if that passes the cap: with v 3, a slot holding
	/// 4 and input 4, the total is 8, so the input becomes 5 (total 9); with cap 4 it drops to 2
	/// (total 6). Unloading rounds down instead and adds v back at zero or below: with v 3, a slot
	/// holding 10 and input 2, the total is 8, so the input becomes 1 (total 9).
	/// </summary>
	private int GetCountConsideringVolleyFire(int inputCount)
	{
		if (inputCount == 0)
		{
			inputCount++;
		}
		int volleyFireCount = this.GetVolleyFireCount();
		int loadedCount = this.GetLoadedCount(inputCount);
		if (this.LoadingToShip)
		{
			if (loadedCount % volleyFireCount != 0)
			{
				inputCount += volleyFireCount - loadedCount % volleyFireCount;
			}
			if (inputCount > this.MaxQuantity)
			{
				inputCount -= volleyFireCount;
			}
		}
		else
		{
			if (loadedCount % volleyFireCount != 0)
			{
				inputCount -= volleyFireCount - loadedCount % volleyFireCount;
			}
			if (inputCount <= 0)
			{
				inputCount += volleyFireCount;
			}
		}
		return inputCount;
	}

	private void InitPlusMinus()
	{
		this._plusMinusAcceleration = new PlusMinusWithAcceleration(this._plusMinusPressingStartDelay, this._plusMinusPressingDelayDecrease, new Action<int>(this.IncreaseQuantity), new Action<int>(this.DecreaseQuantity));
	}

	/// <summary>
	/// Steps only while below the cap. count is the number of steps the accelerator requests, each
	/// worth one volley.
	/// </summary>
	private void IncreaseQuantity(int count)
	{
		if (this._transaction.quantity < this.MaxQuantity)
		{
			this._transaction.quantity += this.GetVolleyFireCount() * count;
			this._transaction.quantity = this.GetCountConsideringVolleyFire(this._transaction.quantity);
			this.UpdateCounts();
		}
	}

	private void DecreaseQuantity(int count)
	{
		// Steps down only while above one, by one volley per requested step.
		if (this._transaction.quantity > 1)
		{
			this._transaction.quantity -= this.GetVolleyFireCount() * count;
			this._transaction.quantity = this.GetCountConsideringVolleyFire(this._transaction.quantity);
			this.UpdateCounts();
		}
	}

	private void OnMinusPressed()
	{
		this._plusMinusAcceleration.OnMinusPressed();
	}

	private void OnMinusReleased()
	{
		this._plusMinusAcceleration.OnMinusReleased();
	}

	private void OnPlusPressed()
	{
		this._plusMinusAcceleration.OnPlusPressed();
	}

	private void OnPlusReleased()
	{
		this._plusMinusAcceleration.OnPlusReleased();
	}

	public void PerformTransactionClick()
	{
		// The popup closes first, then the waiting popup stays up until a response arrives.
		this.Close();
		WaitingTimerPopup.Show();
		if (this.IsMinibotTransaction)
		{
			// Ship and minibot branches treat a positive cap as adding and anything else as
			// removing. The starbase request instead carries the quantity signed by the cap.
			if (this._transaction.maxQuantity > 0)
			{
				ShipHangarController.AddMinibotsToShip(this._transaction.lord.Id, this._transaction.quantity, delegate(bool success)
				{
					this.OnPayloadBoughtResponceResult();
				});
			}
			else
			{
				ShipHangarController.RemoveMinibotsFromShip(this._transaction.lord.Id, this._transaction.quantity, delegate(bool success)
				{
					this.OnPayloadBoughtResponceResult();
				});
			}
		}
		else if (!this.IsStarbaseTransaction)
		{
			if (this._transaction.maxQuantity > 0)
			{
				ShipHangarController.AddShellsToShip(this._transaction.lord.Id, this._transaction.slotIndex, this._transaction.type, this._transaction.quantity, delegate(bool success)
				{
					this.OnPayloadBoughtResponceResult();
				});
			}
			else
			{
				ShipHangarController.RemoveShellsFromShip(this._transaction.lord.Id, this._transaction.slotIndex, this._transaction.quantity, delegate(bool success)
				{
					this.OnPayloadBoughtResponceResult();
				});
			}
		}
		else
		{
			HangarService.Instance.SetStarbaseWeapon(BaseService<BasesService>.instance.CurrentBase.id, this._transaction.slotIndex, this._transaction.type, this._transaction.quantity * MathUtil.sign(this._transaction.maxQuantity)).AddResponder(new Responder(delegate(Response response)
			{
				this.OnPayloadBoughtStarbaseResponceResult(response);
			}, delegate(ServiceException exception)
			{
				this.onResponceError(exception);
			}));
		}
	}

	private void OnPayloadBoughtResponceResult()
	{
		WaitingTimerPopup.Hide();
		// The store is refreshed only while the hangar scene is current.
		if (Scene.CurrentSceneName == "hangar")
		{
			HangarService.Instance.UpdateStore();
		}
	}

	private void OnPayloadBoughtStarbaseResponceResult(Response response)
	{
		WaitingTimerPopup.Hide();
		// Local stock is adjusted by the signed count: loading subtracts from stock, while
		// unloading gives a negative count that adds it back.
		int count = this._transaction.quantity * MathUtil.sign(this._transaction.maxQuantity);
		PlayerModel.CurrPlayer.SubtractFromEntitiesCount(this._transaction.type, count, BaseService<BasesService>.instance.CurrentBase.id);
		HangarService.Instance.UpdateStore();
	}

	private void onResponceError(Exception exception)
	{
		WaitingTimerPopup.Hide();
		// Shows the exception text in a server error alert after hiding the waiting popup.
		PopUpController.Instance.showAlertWithServerErrorMessage(exception.ToString());
	}

	/// <summary>
	/// Request data: slotIndex picks the ship weapon slot or starbase cannon, lord is the ship
	/// owner, type is the shell moved, and maxQuantity gives both the cap and the direction.
	/// </summary>
	public struct WeaponTransaction
	{
		public int quantity;

		public readonly int slotIndex;

		public readonly int maxQuantity;

		public readonly LordInfo lord;

		public readonly StorageSlot slot;

		public readonly EntityType type;

		public WeaponTransaction(int slotIndex, EntityType type, int maxQuantity, StorageSlot slot, LordInfo lord)
		{
			// quantity starts at the sign of the cap, and Init replaces it.
			this.quantity = MathUtil.sign(maxQuantity);
			this.slotIndex = slotIndex;
			this.maxQuantity = maxQuantity;
			this.lord = lord;
			this.slot = slot;
			this.type = type;
		}
	}
}
