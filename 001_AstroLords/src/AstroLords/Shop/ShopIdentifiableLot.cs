/*
 * Models lots that stand for a single named item with a duration and an in-use flag, and turns the
 * item's type and name into durations, prices and localized text. Constructors set Name and
 * RemainingDuration before InitBuffable because prices are looked up by name; when no duration is
 * given it is derived from configs by type. Pricing and localization read the virtual Name and
 * Type, so subclass overrides of those feed into both.
 */
namespace AstroLords.Shop {
/**
 * Lot for heroes, artifacts, contracts and card with enhancements
 */
public class ShopIdentifiableLot: ShopLot {
	/// <summary>
	/// RemainingDuration comes from the configs for the lot's type and name, not from the command
	/// data.
	/// </summary>
	public ShopIdentifiableLot(Astrolords.Datatypes.CommandData data) : base(data) {
		Name = data.GetString("name");
		RemainingDuration = GetNominalDuration(Type, Name);
		InitBuffable();
	}

	public ShopIdentifiableLot(long id, EntityType type, string name, long remainingDuration, bool isInShop) 
	: base(id, type, isInShop) {
		Name = name;
		RemainingDuration = remainingDuration;
		InitBuffable();
	}

	/**
	 * Use this constructor only for mocks
	 */
	public ShopIdentifiableLot(long id, EntityType type, string name, bool isInShop) : base(id, type, isInShop) {
		Name = name;
		RemainingDuration = GetNominalDuration(type, name);
		InitBuffable();
	}
	
	/**
	 * Use this constructor only for mocks
	 */
	public ShopIdentifiableLot(int id, EntityType type, string name, long remainingDuration, bool inUse, bool isInShop) 
	: this ((long)id, type, name, remainingDuration, isInShop) {
		// The int-id overload chains to the long one and then sets InUse, which no other
		// constructor sets, so it is false there.
		InUse = inUse;
	}


	#region Properties

	/**
	 * Key in localization file
	 */
	public virtual string Name {
		get;
		private set;
	}

	public virtual long RemainingDuration {
		get;
		private set;
	}

	public virtual bool InUse {
		get;
		private set;
	}

	#endregion
	
	/**
	 * Extracts duration from card config by card name
	 * Gets card duration or hours for improve card and contract
	 */
	public static long GetNominalDuration(EntityType type, string name) {
		// Officer or Improve read the time from the time enhancement config; Artifact or Pack give
		// 0; Contract uses the contract config; Surprise, Boss and QuestCard give -1; any other
		// type logs an error and returns 0.
		long duration = 0;
		
		if(type == EntityType.Officer || type == EntityType.Improve) {
			duration = AstroLords.Configs.ConfigController.Instance.timeEnhancementConfigByKey(name).time;
		}
		else if(type == EntityType.Artifact || type == EntityType.Pack) {
			duration = 0;
		}
		else if(type == EntityType.Contract) {
			duration = ConfigContracts.GetContractDurationByName(name);
		}
		else if(type == EntityType.Surprise || type == EntityType.Boss || type == EntityType.QuestCard) {
			duration = -1;
		}
		else {
			UnityEngine.Debug.LogError("reading duration from configs for " + type.ToString() + " not implemented");
		}
		return duration;
	}

	#region buffables

	/// <summary>
	/// Virtual and called from every constructor, so an override runs before the subclass
	/// constructor body; both prices are looked up for a count of 1 by Name, and nothing is built
	/// when the lot is not shown in the shop.
	/// </summary>
	protected virtual void InitBuffable() {
		if(!ShownInShop) {
			return;
		}

		_buyPrice = new AstroLords.Buffs.BuffableDictionary(ShopPricesConfig.GetPrice(Type, 1, Name, true, true).Quantities,
		                                                    PriceBuffableName,
		                                                    AstroLords.Player.PlayerModel.CurrPlayer.Id,
			                                                new AstroLords.Buffs.PredicatesCollection()
			                                                .AddLotCategory(Entity.EntityTypeToCategory(Type))
			                                                .AddLotType(Type)
			                                                .AddShopOperation(ShopController2.ShopOperation.BUY_FROM_SHOP));
		_sellPrice = new AstroLords.Buffs.BuffableDictionary(ShopPricesConfig.GetPrice(Type, 1, Name, false, true).Quantities,
		                                                     PriceBuffableName,
		                                                     AstroLords.Player.PlayerModel.CurrPlayer.Id,
			                                                 new AstroLords.Buffs.PredicatesCollection()
			                                                 .AddLotCategory(Entity.EntityTypeToCategory(Type))
			                                                 .AddLotType(Type)
			                                                 .AddShopOperation(ShopController2.ShopOperation.SALE_TO_SHOP));
	}



	#endregion

	#region localization

	public override string GetLocalizedName() {
		return GetLocalizedName(Type, Name);
	}

	public static string GetLocalizedName(EntityType type, string name) {
		// Starts from the raw type name, which is returned unchanged, after logging an error, for
		// types without a branch; Contract, Boss and Surprise use fixed keys, the others format
		// the key with the item name.
		string locKey = Entity.EntityTypeToName(type);
		if(type == EntityType.Officer) {
			locKey = AstroLordsLocalization.getFormat("officers_{0}_title", name);
		}
		else if(type == EntityType.Artifact) {
			locKey = AstroLordsLocalization.getFormat("artifacts_{0}_title", name);
		}
		else if(type == EntityType.Improve) {
			locKey = AstroLordsLocalization.getFormat("improves_{0}_title", name);
		}
		else if(type == EntityType.Contract) {
			locKey = AstroLordsLocalization.getValue("SHOP_CONTRACT");
		}
		else if(type == EntityType.Pack) {
			locKey = AstroLordsLocalization.getFormat("WEAPONS_{0}_TITLE", name);
		}
		else if(type == EntityType.Boss) {
			locKey = AstroLordsLocalization.getValue("weapons_BOSSS_BOSS_TITLE");
		}
		else if(type == EntityType.Surprise) {
			locKey = AstroLordsLocalization.getValue("weapons_SURPRISE_TITLE");
		}
		else if(type == EntityType.QuestCard) {
			locKey = AstroLordsLocalization.getFormat("CARD_QUESTS_{0}_TITLE", name);
		}
		else {
			UnityEngine.Debug.LogError("Localization not found for entitytype = " + type.ToString());
		}
		return locKey;
	}

	public override string GetLocalizedDescription() {
		// Same type-to-key mapping as GetLocalizedName but with description keys; an unlisted type
		// falls back to the raw type name.
		string locKey = Entity.EntityTypeToName(Type);
		switch(Type) {
		case EntityType.Officer:
			locKey = AstroLordsLocalization.getFormat("officers_{0}_description", Name);
			break;
		case EntityType.Artifact:
			locKey = AstroLordsLocalization.getFormat("artifacts_{0}_description", Name);
			break;
		case EntityType.Improve:
			locKey = AstroLordsLocalization.getFormat("improves_{0}_description", Name);
			break;
		case EntityType.Contract:
			locKey = AstroLordsLocalization.getValue("WEAPONS_CONTRACT_description");
			break;
		case EntityType.Pack:
			locKey = AstroLordsLocalization.getFormat("WEAPONS_{0}_description", Name);
			break;
		case EntityType.Boss:
			locKey = AstroLordsLocalization.getValue("weapons_BOSSS_BOSS_DESCRIPTION");
			break;
		case EntityType.Surprise:
			locKey = AstroLordsLocalization.getValue("weapons_SURPRISE_DESCRIPTION");
			break;
		case EntityType.QuestCard:
			locKey = AstroLordsLocalization.getFormat("CARD_QUESTS_{0}_DESCRIPTION", Name);
			break;
		default:
			UnityEngine.Debug.LogError("Localization not found for entitytype = " + Type.ToString());
			break;
		}
		return locKey;
	}

	public string GetLocalizedBuffs()
	{
		string res = string.Empty;
		// Only artifacts, improves and officers are looked up in the enhancement config; any other
		// type returns an empty string.
		if(Type == EntityType.Artifact || Type == EntityType.Improve || Type == EntityType.Officer) {
			System.Collections.Generic.List<AstroLords.Domain.BuffInfo> buffs
					= AppFacade.ConfigController.enhancementConfigByKey(Name).buffs;
			 
			foreach(AstroLords.Domain.BuffInfo buff in buffs) {
				// Buffs the localization marks as not visible add no line at all.
				if (!AstroLordsLocalization.BuffIsVisible(buff.name)) {
					continue;
				}

				// Each line is the buff description, two spaces, then the value wrapped in NGUI
				// colour markup that renders it white, ending in a newline; a value 5 adds
				// [FFFFFF]5[-].
				string res_part = AstroLordsLocalization.getFormat ("predicate_{0}_description", buff.name) + "  [FFFFFF]" + buff.getBuffValue + "[-]\n";
				res += res_part;
			}
		}
		return res;
    }
	#endregion

}
}
