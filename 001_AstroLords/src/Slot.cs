/*
 * Defines the slot and model types the hangar UI binds to. StorageSlot wraps a weapon entry and
 * derives its category, quarter, icon, name and description from the weapon config and
 * localization. ShipSlot adds a slot index. MiniBotStorageSlot computes minibot counts from the
 * bound hangar model instead of a weapon. StorageCategoryStruct groups slots into rows.
 * ExtendedHangarModel exposes hangar state as bindable properties, several of which read static
 * view state instead of its own fields, while EnhancementSlot, OfficerSlot and ContractSlot wrap
 * card and contract models, each ContractSlot pointing back to the OfficerSlot that built it.
 */
using System;
using AstroLords.Cards;
using AstroLords.Domain;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class ShipSlot : StorageSlot {

	[SerializeField]
	private readonly ShipWeaponInfo _info;

	private bool _belongsStarbase;

	/// <summary>
	/// Chains to the two-argument constructor with belongsStarbase false; the second assignment of
	/// _info stores the same reference.
	/// </summary>
	public ShipSlot( ShipWeaponInfo info )
	:this(info, false) {
		_info = info;
	}

	/// <summary>
	/// Passes the info to StorageSlot, so quantity and weapon type come from it.
	/// </summary>
	public ShipSlot( ShipWeaponInfo info, bool belongsStarbase )
		:base( info )
	{
		_info = info;
		_belongsStarbase = belongsStarbase;
	}

	public int slotIndex {
		get { return _info.slotIndex; }
	}

    /// <summary>
    /// Computes the sector from the slot index and the starbase flag instead of from the weapon
    /// config sector that StorageSlot uses.
    /// </summary>
    public override int quarter {
        get { return (int)WeaponConfigInfo.SlotIndToSector( _info.slotIndex, _belongsStarbase ); }
    }
}

[Serializable]
public class StorageSlot
{

	[SerializeField]
	private readonly BaseWeaponInfo _info;
	/// <summary>
	/// Fixed at construction; subclasses can override quantity to compute it instead.
	/// </summary>
	private readonly int _quantity;

	/// <summary>
	/// Leaves _info null; MiniBotStorageSlot uses this constructor and overrides every virtual
	/// member that reads _info.
	/// </summary>
	public StorageSlot( int quantity )
	{
		_quantity = quantity;
	}

	/// <summary>
	/// Takes the quantity from the info before storing the info itself.
	/// </summary>
	public StorageSlot( BaseWeaponInfo info )
		:this( info.quantity )
	{
		_info = info;
	}

	/// <summary>
	/// Maps a storage category to a weapon category; EXTRICATION and any unlisted value, MINIBOTS
	/// included, give EXTRICATION.
	/// </summary>
	public static WeaponCategory GetWeaponCategoryByStorageSlotCategory( StorageSlotCategory category )
	{
		switch ( category )
		{
			case StorageSlotCategory.EXTRICATION:
			default:
				return WeaponCategory.EXTRICATION;
			case StorageSlotCategory.LASERS:
				return WeaponCategory.LASERS;
			case StorageSlotCategory.ROCKETS:
				return WeaponCategory.ROCKETS;
			case StorageSlotCategory.CONSTRUCTIONS:
				return WeaponCategory.CONSTRUCTIONS;
		}
	}

	/// <summary>
	/// Works as the reverse mapping: ROCKETS, EXTRICATION and CONSTRUCTIONS map across, and any
	/// other weapon category falls back to LASERS.
	/// </summary>
	private static StorageSlotCategory storageSlotCategoryByWeaponCategory( WeaponConfigInfo config )
	{
		if ( config.category == WeaponCategory.ROCKETS ) {
			return StorageSlotCategory.ROCKETS;
		}

		if ( config.category == WeaponCategory.EXTRICATION ) {
			return StorageSlotCategory.EXTRICATION;
		}

		if ( config.category == WeaponCategory.CONSTRUCTIONS ) {
			return StorageSlotCategory.CONSTRUCTIONS;
		}

		return StorageSlotCategory.LASERS;
	}

    
    public virtual void Dealloc()
    {
    }

    /// <summary>
    /// Looked up from the WeaponConfig singleton by weapon type on each access; the result is not
    /// cached.
    /// </summary>
    public WeaponConfigInfo config {
        get { return WeaponConfig.Instance.GetConfig(_info.type); }
	}

    public virtual int quarter
    {
        get { return config.sector; }
    }

    public virtual int quantity
    {
        get { return _quantity; }
    }

    public virtual StorageSlotCategory category {
        get { return storageSlotCategoryByWeaponCategory( config ); }
	}

    public virtual string icon
    {
		get {
			if (_info.type == EntityType.Minibot) {
				return "minibot_icon_big";
			}

			// For other types, the image key is formatted from the type's entity name.
			return AstroLordsLocalization.getImageFormat( "WEAPONS_{0}_PICTURE", Entity.EntityTypeToName( _info.type ) );
		}
	}

    /// <summary>
    /// Laser descriptions go through WeaponVisualizationConfig with lord and player ids; every
    /// other category uses a plain localized description.
    /// </summary>
    public virtual string GetDescription(LordInfo captain)
    {
        if (config.category == WeaponCategory.LASERS)
        {
            long lordId;
            long playerId = -1;
            bool noBonusForLordRequired;
            // With a captain, the captain's lord and player ids are used and lord bonuses apply;
            // without one, the shown base's starbase id is passed as the lord id and
            // noBonusForLordRequired is true.
            if (captain != null)
            {
                noBonusForLordRequired = false;
                lordId = captain.Id;
                playerId = captain.PlayerId;
            }
            else
            {
                noBonusForLordRequired = true;
                lordId = AstroLords.Player.BaseView2.ShownBase.Starbase.Id;
                playerId = AstroLords.Player.BaseView2.ShownPlayer.Id;
            }
            return WeaponVisualizationConfig.GetWeaponDescription(_info.type, AstroLords.Player.BaseView2.ShownBaseId, lordId, noBonusForLordRequired, playerId, null);
        }
        return AstroLordsLocalization.getFormat("WEAPONS_{0}_DESCRIPTION", Entity.EntityTypeToName(_info.type));
    }

	public virtual string name
    {
		get { return AstroLordsLocalization.getFormat( "WEAPONS_{0}_TITLE", Entity.EntityTypeToName( _info.type ) ); }
	}

    public virtual EntityType weaponType
    {
        get { return _info.type; }
	}

    /// <summary>
    /// Any non-zero quantity counts, negative values included.
    /// </summary>
    public virtual bool isUsed
    {
        get { return quantity != 0; }
    }

    public int CannonLevel { get; set; }
}

/// <summary>
/// Holds the output of HangarFactory.generateStorageStructFromStore: baseSlots has non-unique
/// weapons plus minibots, unicalSlots has unique weapons only, and allSlots has every weapon plus
/// minibots.
/// </summary>
[Serializable]
public class StorageStruct {
    public System.Collections.Generic.List<StorageCategoryStruct> baseSlots;
    public System.Collections.Generic.List<StorageCategoryStruct> unicalSlots;
    public System.Collections.Generic.List<StorageCategoryStruct> allSlots;
}

[Serializable]
public class StorageCategoryStruct {
    public StorageSlotCategory category;
    public string name;
    public string icon;
    /// <summary>
    /// Each inner list is one display row; rows filled by HangarFactory hold at most three slots.
    /// </summary>
    public System.Collections.Generic.List<System.Collections.Generic.List<StorageSlot>> rows;

    /// <summary>
    /// Localizes the name and icon from keys built with the category.
    /// </summary>
    public StorageCategoryStruct(StorageSlotCategory category) {
        this.category = category;
        this.name = AstroLordsLocalization.getFormat("GAME_WEAPON_CATEGORY_{0}", category);
        this.icon = AstroLordsLocalization.getImageFormat("GAME_WEAPON_CATEGORY_{0}_ICON", category);
        this.rows = new System.Collections.Generic.List<System.Collections.Generic.List<StorageSlot>>();
    }

    public void DebugStorageCategoryStruct() {
        foreach ( System.Collections.Generic.List<StorageSlot> arrayOfSlots in rows ) {
            foreach ( StorageSlot slot in arrayOfSlots ) {
                UnityEngine.Debug.Log( "++++++ Storage slot data: " + slot.category + " in category: " + category );
            }
        }
    }
}


/// <summary>
/// Serializes only the store, hangar list and storage struct. lordsOnBase, currentLord,
/// formatedServerTime and IsMoreThanOneBase compute their values from static view or service state
/// on each get and ignore assignments.
/// </summary>
[Serializable]
public class ExtendedHangarModel : IBindable, IModelBindable {
    [SerializeField]
    private AstroLords.Domain.StoreInfo _storeInfo = null;
    [SerializeField]
    private System.Collections.Generic.List<AstroLords.Domain.LordInfo> _hangarInfo = null;
    [SerializeField]
    private StorageStruct _storageStruct = null;
    private AstroLords.Domain.Hangar.Starbase.StarBaseInfo _currentStarBase = null;
    private AstroLords.Domain.Base.BaseInfo _currentBaseInfo = null;
    public readonly BindingProperty<string> formatedServerTimeProperty;
    public readonly BindingProperty<AstroLords.Domain.LordInfo> currentLordProperty;
    public readonly BindingProperty<AstroLords.Domain.Hangar.Starbase.StarBaseInfo> currentStarBaseProperty;

    public float version { get { return 1.8f; } }

    public long SelectedLordId {
        get { return AstroLords.UI.Hangar.HangarView2.ShownLordId; }
        set { AstroLords.UI.Hangar.HangarView2.ShownLordId = value; }
    }

    [Bindable]
    public virtual System.Collections.Generic.List<AstroLords.Domain.LordInfo> hangarInfo {
        get { return _hangarInfo; }
        set { this._hangarInfo = value; }
    }

    /// <summary>
    /// Reused list: every lordsOnBase read clears and refills it, so a caller that keeps the
    /// returned reference sees it change on the next read.
    /// </summary>
    private System.Collections.Generic.List<AstroLords.Domain.LordInfo> _currentLordArray = new System.Collections.Generic.List<AstroLords.Domain.LordInfo>();

    [Bindable]
    public virtual System.Collections.Generic.List<AstroLords.Domain.LordInfo> lordsOnBase {
        get {
            _currentLordArray.Clear();
            foreach ( AstroLords.Domain.LordInfo lord in AstroLords.Player.BaseView2.ShownPlayer.OwnLords ) {
                // Keeps the shown player's lords that are at a base or in training and whose base
                // id matches the shown base.
                if( lord.position.Type == AstroLords.Domain.BaseLordLocation.LordsPositionType.BASE || lord.position.Type == AstroLords.Domain.BaseLordLocation.LordsPositionType.TRAINING ) {
                    if( lord.position.BaseId == AstroLords.Player.BaseView2.ShownBaseId ) {
                        _currentLordArray.Add(lord);
                    }
                }
            }
            return _currentLordArray;
            
        }
        set {
            
        }
    }

    [Bindable]
    public virtual AstroLords.Domain.StoreInfo storeInfo {
        get { return _storeInfo; }
        set { this._storeInfo = value; }
    }

    [Bindable]
    public virtual StorageStruct storageStruct {
        get { return _storageStruct; }
        set { this._storageStruct = value; }
    }

    [Bindable]
    public virtual AstroLords.Domain.LordInfo currentLord {
        get { return AstroLords.UI.Hangar.HangarView2.ShownLord; }
        set {}
    }

    [Bindable]
    public virtual string formatedServerTime {
        // Formats the hangar service's local time as 24-hour HH:mm:ss.
        get { return string.Format("{0:HH:mm:ss}", AstroLords.Services.HangarService.Instance.localTime); }
        set { }
    }
    /// <summary>
    /// An assignment of -1 is ignored and leaves the view's index unchanged.
    /// </summary>
    public int currentLordIndex {
        get { return AstroLords.UI.Hangar.HangarView2.CurrLordIndexOnBase; }
        set {
            if (value != -1) {
                AstroLords.UI.Hangar.HangarView2.CurrLordIndexOnBase = value;
            }
        }
    }

    [Bindable]
    public virtual AstroLords.Domain.Base.BaseInfo CurrentBaseInfo {
        get { return _currentBaseInfo; }
        set { _currentBaseInfo = value; }
    }
    
    [Bindable]
    public virtual AstroLords.Domain.Hangar.Starbase.StarBaseInfo CurrentStarBase {
        get { return _currentStarBase; }
        set { _currentStarBase = value; }
    }

    public int SelectedBaseId;

    [Bindable]
    public virtual bool IsMoreThanOneBase {
        get { return AstroLords.Player.PlayerModel.CurrPlayer.BasesCount > 1; }
        set { }
    }

    /// <summary>
    /// Clears only the hangar list and the store; the storage struct and the base references stay.
    /// </summary>
    public void Dealloc() {
        _hangarInfo = null;
        _storeInfo = null;
    }

    private void Awake() {
        currentLord = null;
    }

    /// <summary>
    /// Each BindingProperty wraps getter and setter delegates over this instance's property, so
    /// binding reads go through the same computed getters.
    /// </summary>
    public ExtendedHangarModel() {        
        formatedServerTimeProperty = new BindingProperty<string>( () => { return this.formatedServerTime; }, ( value ) => { this.formatedServerTime = value; } );
        currentLordProperty = new BindingProperty<AstroLords.Domain.LordInfo>(() => { return this.currentLord; }, (value) => { this.currentLord = value; });
        currentStarBaseProperty = new BindingProperty<AstroLords.Domain.Hangar.Starbase.StarBaseInfo>( () => { return this.CurrentStarBase; }, ( value ) => { this.CurrentStarBase = value; } );
    }
}

/// <summary>
/// Pairs a starbase with its base model for the upgrade pop-up.
/// </summary>
public class UpgradeStarbasePopUpInfo {
    public readonly AstroLords.Domain.Hangar.Starbase.StarBaseInfo starbase;
    public readonly Assets.Scripts.Base.Logic.BaseModel baseModel;

    public UpgradeStarbasePopUpInfo( AstroLords.Domain.Hangar.Starbase.StarBaseInfo starbase, Assets.Scripts.Base.Logic.BaseModel baseModel ) {
        this.starbase = starbase;
        this.baseModel = baseModel;
    }
}

public class ContractSlot : ContractModel {
    public readonly ContractModel contract;
    public readonly OfficerSlot officerSlot;

    /// <summary>
    /// Passes the contract's id, delay and name to ContractModel, and keeps the original contract
    /// plus the officer slot that owns it.
    /// </summary>
    public ContractSlot(ContractModel contract, OfficerSlot officerSlot) : base(contract.id, contract.delay, contract.name) {
        this.contract = contract;
        this.officerSlot = officerSlot;
    }
}

[Obsolete]
public class EnhancementSlot : CardModel {
    public readonly bool isApply;
    public readonly CardModel enhancement;
    private readonly EntityType _cardType;

    /// <summary>
    /// Copies the card type at construction, so EnhancementCardType keeps that value even if the
    /// wrapped card changes later.
    /// </summary>
    public EnhancementSlot(CardModel enhancement, bool isApply) : base (enhancement){
        this.isApply = isApply;
        this.enhancement = enhancement;
        _cardType = enhancement.EnhancementCardType;
    }

    /// <summary>
    /// Clones the wrapped card and keeps isApply, giving a new slot around the copy.
    /// </summary>
    public override CardModel Clone() {
        return new EnhancementSlot(this.enhancement.Clone(), this.isApply);
    }

    public string slotTitleKey {
        // Formats the key from the USE or UNUSE prefix and the card type name; e.g. an applied
        // Artifact slot gives HANGAR_USE_IT_Artifact_TITLE.
        get { return string.Format("HANGAR_{0}_IT_{1}_TITLE", this.appliedName, this.EnhancementCardType); }
    }

    public string actionTitleKey {
        get { return string.Format("HANGAR_{0}_BUTTON_TITLE", this.appliedName); }
    }

    public string buttonSpriteName {
        get { return this.isApply ? HangarConstants.kAppliedButtonSprite : HangarConstants.kDismissButtonSprite; }
    }

    private string appliedName {
        get { return this.isApply ? "USE" : "UNUSE"; }
    }

    public override EntityType EnhancementCardType {
        get { return _cardType; }
    }

    public System.DateTime delayTime {
        // Reads the wrapped card's Duration as DateTime ticks. This member and the end-time,
        // duration and activation members cast to DurableCardModel; with any other card type the
        // cast yields null and the access throws.
        get { return new System.DateTime((this.enhancement as DurableCardModel).Duration); }
    }

    public string getFormatedDelayTime { get { return (this.enhancement as DurableCardModel).GetFormatedDelayTime; } }

    public bool isActivated {
        get { return (this.enhancement as DurableCardModel).IsInUse; }
    }

    public override string title {
        get {
            // Artifacts and improves get their own title key prefixes; every other type uses the
            // officers prefix.
            switch (_cardType) {
                case EntityType.Artifact:
                    return (AstroLordsLocalization.getFormat("artifacts_{0}_title", name));
                case EntityType.Improve:
                    return (AstroLordsLocalization.getFormat("improves_{0}_title", name));
                default:
                    return (AstroLordsLocalization.getFormat("officers_{0}_title", name));
            }
        }
    }

    public long GetEndTime {
        get { return (this.enhancement as DurableCardModel).EndTime; }
    }

    public long GetDuraction {
        get { return (this.enhancement as DurableCardModel).Duration; }
    }

    public override bool CanBeEquipped {
        get { return false; }
    }
}

public class MiniBotStorageSlot : StorageSlot {
    public readonly bool isStorage;

    /// <summary>
    /// Passes zero as the stored quantity, because the quantity getter computes the count live.
    /// </summary>
    public MiniBotStorageSlot(bool isStorage)
        : base(0) {
		this.isStorage = isStorage;
	}

    public override void Dealloc() {
    }

    public override StorageSlotCategory category {
        get { return StorageSlotCategory.MINIBOTS; }
	}

    public override int quarter {
        get { return 0; }
	}

    public override int quantity
    {
		// Reads the current lord's ship from BindingHangarModel on each access. In storage mode it
		// returns how many more minibots fit before the overlimit, capped by store stock:
		// overlimit 10, current 6 and store 3 give min(4, 3) = 3. Otherwise it returns the current
		// count minus the limit, which is negative below the limit: current 6 and limit 8 give -2.
		get {
			ShipInfo ship = BindingHangarModel.Instance.currentLord.ship;

			if ( isStorage ) {
				StoreInfo storage = BindingHangarModel.Instance.storeInfo;

				return Math.Min( ship.minibotOverlimit - ship.minibotCurrent, storage.minibots );
			}

			return ship.minibotCurrent - ship.minibotLimit;
		}
	}

    public override string icon {
		get { return "minibot_icon_big"; }
	}

    public override string GetDescription(LordInfo captain) {
        return AstroLordsLocalization.getFormat("WEAPONS_{0}_DESCRIPTION", Entity.EntityTypeToName(weaponType));
    }

    public override string name {
		get { return AstroLordsLocalization.getFormat( "WEAPONS_{0}_TITLE", Entity.EntityTypeToName( weaponType ) ); }
	}

    public override EntityType weaponType {
        get { return EntityType.Minibot; }
	}

    /// <summary>
    /// Always reports the slot as used, whatever the computed quantity.
    /// </summary>
    public override bool isUsed {
        get { return true; }
    }
}

public class OfficerSlot : EnhancementSlot {    
	public readonly List<ContractSlot> contracts;

    /// <summary>
    /// Enumerates contracts once and wraps each one in a ContractSlot that points back to this
    /// officer slot.
    /// </summary>
    public OfficerSlot(CardModel enhancement, bool isApply, IEnumerable<ContractModel> contracts)
        : base(enhancement, isApply) {
        this.contracts = new List<ContractSlot>();
        foreach (var item in contracts) {
            this.contracts.Add(new ContractSlot(item, this));
        }
    }
}
