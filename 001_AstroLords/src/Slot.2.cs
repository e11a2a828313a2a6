using AstroLords.Cards;
using AstroLords.Domain;
using System;
using System.Collections.Generic;

public class ContractSlot : ContractModel {
    public readonly ContractModel contract;
    public readonly OfficerSlot officerSlot;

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

    public EnhancementSlot(CardModel enhancement, bool isApply) : base (enhancement){
        this.isApply = isApply;
        this.enhancement = enhancement;
        _cardType = enhancement.EnhancementCardType;
    }

    public override CardModel Clone() {
        return new EnhancementSlot(this.enhancement.Clone(), this.isApply);
    }

    public string slotTitleKey {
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
        get { return new System.DateTime((this.enhancement as DurableCardModel).Duration); }
    }

    public string getFormatedDelayTime { get { return (this.enhancement as DurableCardModel).GetFormatedDelayTime; } }

    public bool isActivated {
        get { return (this.enhancement as DurableCardModel).IsInUse; }
    }

    public override string title {
        get {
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

    public override bool isUsed {
        get { return true; }
    }
}

public class OfficerSlot : EnhancementSlot {    
	public readonly List<ContractSlot> contracts;

    public OfficerSlot(CardModel enhancement, bool isApply, IEnumerable<ContractModel> contracts)
        : base(enhancement, isApply) {
        this.contracts = new List<ContractSlot>();
        foreach (var item in contracts) {
            this.contracts.Add(new ContractSlot(item, this));
        }
    }
}
