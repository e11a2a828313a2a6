/*
 * Maps game objects (entities, buildings, ships, currencies, advisors, missions, buff predicates)
 * to a UI atlas and a sprite name, and loads and tracks the atlases those sprites live in.
 * PreloadAtlases must run first: in desktop mode it fills a name-keyed dictionary of managed
 * atlases from the path table, and in mobile mode it loads only two fixed atlases. GetAtlasByName,
 * RetainAtlas/ReleaseAtlas, PreloadingAtlasTextures and AtlasPreloadingProgress all read that
 * dictionary. Most lookups branch on AppGlobalVariables.MobileUI and use different atlases and
 * sprite names on each side. Sprite names come either from fixed strings in switch tables or from
 * localization keys formatted with an entity, item or enum name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using static AstroLords.Domain.ShipsConfig;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Player;
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// All state is held in static fields, so every caller shares the same loaded atlases and preload
/// counters.
/// </summary>
public static class AtlasManager
{
    /// <summary>
    /// Atlas names passed to GetAtlasByName. On desktop the first three must match the name of a
    /// loaded UIAtlas, because the dictionary is keyed by atlas.name. The two mobile names are only
    /// recognised by the mobile switch in GetAtlasByName.
    /// </summary>
    public const string MainGUIAtlas = "MainGUIAtlas";
    public const string HangarAtlas = "HangarAtlas";
    public const string PremiumAtlas = "PremiumAtlas";
    public const string MobileAtlas = "MobileAtlas";
    public const string MobileIconsAtlas = "MobileIconsAtlas";

    /// <summary>
    /// A sprite name containing this is treated as a glowing variant, and the suffix is stripped to
    /// get the plain sprite. For example, "x_glow" gives glow = true and the name "x".
    /// </summary>
    private const string BuildingGlowSuffix = "_glow";

    /// <summary>
    /// Returned as the sprite name when no picture is known, as in GetShellIcon and LanguageSprite.
    /// </summary>
    public const string UnderConstruction = "UC";

    /// <summary>
    /// Keyed by the loaded UIAtlas name, not by its resource path. It stays null until
    /// PreloadAtlases runs in desktop mode and is never filled in mobile mode.
    /// </summary>
    private static Dictionary<string, ManagedAtlas> ManagedAtlasesByName;

    /// <summary>
    /// Set only by PreloadAtlases in mobile mode and returned by GetAtlasByName for MobileAtlas.
    /// </summary>
    private static UIAtlas _mobileAtlas;

    /// <summary>
    /// Set only by PreloadAtlases in mobile mode and returned by GetAtlasByName for
    /// MobileIconsAtlas.
    /// </summary>
    private static UIAtlas _mobileIconsAtlas;

    #region Atlas pathes and names

    /// <summary> Dictionary with atlas loading pathes and texture loading pathes </summary>
    private static readonly Dictionary<string, string> _atlasAndTexturePaths = new Dictionary<string, string>() {
        {
            "ManagedAtlases/AwardsAtlas/AwardsAtlas",
            "ManagedAtlases/AwardsAtlas/AwardsAtlas"
        },
        {
            "ManagedAtlases/BuildingsAtlas/BuildingsAtlas",
            "ManagedAtlases/BuildingsAtlas/BuildingsAtlas"
        },
        {
            "ManagedAtlases/GeneralInfoAtlas/GeneralInfoAtlas",
            "ManagedAtlases/GeneralInfoAtlas/GeneralInfoAtlas"
        },
        {
            "ManagedAtlases/HangarAtlas/HangarAtlas",
            "ManagedAtlases/HangarAtlas/HangarAtlas"
        },
        {
            "ManagedAtlases/MissionsAtlas/MissionsAtlas",
            "ManagedAtlases/MissionsAtlas/MissionsAtlas"
        },
        {
            "ManagedAtlases/LevelUpAtlas/LevelUpAtlas",
            "ManagedAtlases/LevelUpAtlas/LevelUpAtlas"
        },
        {
            "ManagedAtlases/MainGUIAtlas/MainGUIAtlas",
            "ManagedAtlases/MainGUIAtlas/MainGUIAtlas"
        },
        {
            "ManagedAtlases/PremiumAtlas/PremiumAtlas",
            "ManagedAtlases/PremiumAtlas/PremiumAtlas"
        },
        {
            "ManagedAtlases/ScienceAtlas/ScienceAtlas",
            "ManagedAtlases/ScienceAtlas/ScienceAtlas"
        },
        {
            "ManagedAtlases/ShipGUIAtlas/ShipGUIAtlas",
            "ManagedAtlases/ShipGUIAtlas/ShipGUIAtlas"
        },
        {
            "ManagedAtlases/SkillsAtlas/SkillsAtlas",
            "ManagedAtlases/SkillsAtlas/SkillsAtlas"
        }
    };
    #endregion
    #region Atlases preloading

    /// <summary>
    /// Number of atlases PreloadingAtlasTextures has finished in its current run. It is reset at
    /// the start of each run and read by AtlasPreloadingProgress.
    /// </summary>
    static int _atlasesPreloaded = 0;

    /// <summary>
    /// The atlas PreloadingAtlasTextures is currently working on, so the progress bar can add its
    /// partial progress. It is null before and after a run.
    /// </summary>
    static ManagedAtlas _currentlyPreloadingAtlas = null;

    /// <summary> Loads all the atlases from resources and Get all textures with proper quality </summary>
    public static void PreloadAtlases() {
        // Mobile mode loads its two atlases on every call and returns, so ManagedAtlasesByName
        // stays null and the login and loading atlases are not loaded here.
        if(AppGlobalVariables.MobileUI) {
            _mobileAtlas = Resources.Load("UI/Mobile/Atlases/MobileAtlas", typeof(UIAtlas)) as UIAtlas;
            _mobileIconsAtlas = Resources.Load("UI/Mobile/Atlases/MobileIconsAtlas", typeof(UIAtlas)) as UIAtlas;
            return;
        }
        // Repeat calls stop here once the dictionary exists. Without this guard, Add would throw
        // on the already present atlas names.
        if(ManagedAtlasesByName != null) {
            return;
        }

        Debug.Log("Start preloading atlases.");
        // The dictionary is created before the loop, so a second call returns at the guard above
        // even if some atlases failed to load.
        ManagedAtlasesByName = new Dictionary<string, ManagedAtlas>();

        // A path whose atlas can't be loaded is logged and skipped, so the dictionary can hold
        // fewer entries than the path table. Two paths whose atlases share a name would make Add
        // throw ArgumentException.
        foreach(string atlasPath in AtlasPathes) {
            UIAtlas atlas = Resources.Load(atlasPath, typeof (UIAtlas)) as UIAtlas;
            if (atlas == null) {
                Debug.LogError("AtlasManager: atlas not found by path: " + atlasPath);
                continue;
            }
            // Each managed atlas gets its texture path from the table and the current
            // DLC.ManageMemory flag.
            ManagedAtlasesByName.Add(atlas.name, new ManagedAtlas(atlas, GetAtlasTexturePath(atlasPath), DLC.ManageMemory));
        }
        // Texture quality is applied to all atlases here only when memory management is off.
        // UpdateAtlasesQuality asserts that same condition.
        if (!DLC.ManageMemory) {
            UpdateAtlasesQuality();
        }
        Debug.Log("Finish preloading atlases.");

        // The login atlas is loaded after the managed atlases are registered. The loading atlas is
        // loaded only when memory management is off.
        ManagedAtlas.LoadLoginAtlas();
        if(!DLC.ManageMemory) {
            ManagedAtlas.LoadLoadingAtlas();
        }


    }

    /// <summary>
    /// Re-applies texture quality to each managed atlas. It is a no-op in mobile mode and needs a
    /// filled dictionary, since ManagedAtlasesByName is not null-checked here.
    /// </summary>
    public static void UpdateAtlasesQuality() {
        if(AppGlobalVariables.MobileUI) {
            return;
        }
        AppUtils.Assert(!DLC.ManageMemory, "Shouldn't update atalases quality manually while DLC.ManageMemory on. It should be updated in UIWidget.Retain instead");
        foreach (ManagedAtlas atlas in ManagedAtlasesByName.Values)
        {
            atlas.UpdateTextureQuality();
        }
    }


    /// <summary>
    /// Builds a new list from the table keys on every read, so callers may change it without
    /// affecting the table.
    /// </summary>
    public static List<string> AtlasPathes
    {
        get
        {
            return _atlasAndTexturePaths.Keys.ToList();
        }
    }

    /// <summary>
    /// Indexes the table directly, so a path not in the table throws KeyNotFoundException. Every
    /// entry in the table maps a path to the same string.
    /// </summary>
    public static string GetAtlasTexturePath(string atlasPath)
    {
        return _atlasAndTexturePaths[atlasPath];
    }

    /// <summary>
    /// Last path segment of each texture path. For example,
    /// "ManagedAtlases/AwardsAtlas/AwardsAtlas" gives "AwardsAtlas".
    /// </summary>
    public static List<string> TextureNames
    {
        get
        {
            return _atlasAndTexturePaths.Values.Select(x => TexturePathToTextureName(x)).ToList();
        }
    }

    /// <summary>
    /// Prepends the quality folder. For example, qualityLevel "a" with the awards path gives
    /// "a/ManagedAtlases/AwardsAtlas/AwardsAtlas". Unknown paths throw as in the single-argument
    /// overload.
    /// </summary>
    public static string GetAtlasTexturePath(string atlasPath, string qualityLevel)
    {
        return qualityLevel + "/" + _atlasAndTexturePaths[atlasPath];
    }

    /// <summary>
    /// LastIndexOf returns -1 when there is no slash, and +1 makes that 0, so a path without
    /// slashes is returned whole.
    /// </summary>
    public static string TexturePathToTextureName(string texturePath)
    {
        return texturePath.Substring(texturePath.LastIndexOf("/") + 1);
    }
    #endregion

    /// <summary>
    /// True when the dictionary doesn't exist yet, as in mobile mode or before PreloadAtlases, or
    /// when every atlas reports IsCached. All over an empty dictionary is also true.
    /// </summary>
    public static bool AreAtlasesCached
    {
        get
        {
            return ManagedAtlasesByName == null || ManagedAtlasesByName.Values.All(atlas => atlas.IsCached);
        }
    }
    /// <summary>
    /// Unlike AreAtlasesCached, this has no null check, so it needs PreloadAtlases to have built
    /// the dictionary first.
    /// </summary>
    public static bool AreAtlasesLoaded
    {
        get
        {
            return ManagedAtlasesByName.Values.All(atlas => atlas.IsTexturePreloaded);
        }
    }

    /// <summary>
    /// Coroutine that walks all managed atlases one by one. leaveInMemory picks which check means
    /// there is nothing to do: loaded textures when keeping them, cached textures when not.
    /// </summary>
    public static IEnumerator PreloadingAtlasTextures(bool leaveInMemory)
    {
        if((leaveInMemory && AreAtlasesLoaded) || (!leaveInMemory && AreAtlasesCached)) {
            yield break;
        }
        // Counting restarts from zero on each run, so progress reflects only this pass.
        _atlasesPreloaded = 0;
        foreach (ManagedAtlas atlas in ManagedAtlasesByName.Values)
        {
            _currentlyPreloadingAtlas = atlas;

            // An atlas not yet loaded or loading is preloaded through DLC.Instance, and the loop
            // waits for that coroutine before moving on. Its texture is then unloaded unless the
            // caller asked to keep it.
            if(!atlas.IsTexturePreloaded && !atlas.IsTexturePreloading)
            {
                yield return DLC.Instance.StartCoroutine(atlas.PreloadingTextureAndSettingIt());
                if(!leaveInMemory) {
                    atlas.UnloadTexture();
                }
            }
            else
            {
				// Covers an atlas that another caller is already preloading: the loop waits frame
				// by frame until that load ends instead of starting a second one. An atlas already
				// loaded falls through at once.
				while(atlas.IsTexturePreloading)
				{
					yield return new WaitForEndOfFrame();
				}
            }

            // Counted whether it was loaded here, waited on, or already loaded.
            _atlasesPreloaded++;
        }
        // Cleared so AtlasPreloadingProgress stops adding a partial value once the run is over.
        _currentlyPreloadingAtlas = null;
    }

    /// <summary>
    /// Finished atlases plus the current atlas's fraction, divided by the atlas count. For example,
    /// with 11 atlases, 4 done and the current one at 0.5, the result is 4.5 / 11 ≈ 0.41.
    /// </summary>
    public static float AtlasPreloadingProgress
    {
        get
        {
            return (_atlasesPreloaded + (_currentlyPreloadingAtlas != null ? _currentlyPreloadingAtlas.PreloadingProgress : 0f)) / ManagedAtlasesByName.Count;
        }
    }

    /// <summary>
    /// Records caller as a user of the named atlas. It returns false without doing anything when
    /// there is no DLC instance, memory management is off, or the name isn't managed. The result
    /// tells the caller whether a matching ReleaseAtlas is needed.
    /// </summary>
    public static bool RetainAtlas(string atlasName, UIWidget caller)
    {
        if((DLC.Instance == null) || (!DLC.ManageMemory)) {
            return false;
        }

        if(!ManagedAtlasesByName.ContainsKey(atlasName)) {
            return false;
        }

        ManagedAtlasesByName[atlasName].Retain(caller);

        return true;
    }

    /// <summary>
    /// Mirror of RetainAtlas with the same three false cases. It forwards the caller to the atlas's
    /// Release.
    /// </summary>
    public static bool ReleaseAtlas(string atlasName, UIWidget caller)
    {
        if((DLC.Instance == null) || (!DLC.ManageMemory)) {
            return false;
        }
        if(!ManagedAtlasesByName.ContainsKey(atlasName)) {
            return false;
        }

        ManagedAtlasesByName[atlasName].Release(caller);

        return true;
    }

    #region Get images for buildings, entities, lords, currencies, etc.
    /// <summary>
    /// In mobile mode only the two mobile names resolve and every other name gives null. On desktop
    /// a null, empty or unknown name also gives null instead of throwing.
    /// </summary>
    public static UIAtlas GetAtlasByName(string name) {
        if(AppGlobalVariables.MobileUI) {
            switch(name) {
                case MobileAtlas:
                    return _mobileAtlas;
                case MobileIconsAtlas:
                    return _mobileIconsAtlas;
                default:
                    return null;
            }
        }
        if (!string.IsNullOrEmpty(name) && ManagedAtlasesByName.ContainsKey(name)) {
            return ManagedAtlasesByName[name].Atlas;
        }
        return null;
    }
    #region Building
    /// <summary>
    /// Returns the main GUI atlas for every building type.
    /// </summary>
    public static UIAtlas GetBulletAtlas(EntityType buildingType)
    {
        return GetAtlasByName(MainGUIAtlas);
    }
    /// <summary>
    /// The atlas is whatever name the building's config gives, so an unknown or empty atlas name
    /// there yields null.
    /// </summary>
    public static UIAtlas GetBuildingAtlas(EntityType buildingType)
    {
        return GetAtlasByName(Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType).AtlasName);
    }

    /// <summary>
    /// Sprite for level 1 on the base type currently shown in BaseView2, so the result changes with
    /// the shown base.
    /// </summary>
    public static string GetBuildingPicName(EntityType buildingType) {
        return Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType).DefaultBuildingUIModels.GetSpriteNameForLevelAndBaseType(1, BaseView2.ShownBase.Type);
    }

    /// <summary>
    /// True when the level-1 sprite name contains "_glow".
    /// </summary>
    public static bool GetBuildingPicGlow(EntityType buildingType) {
        return GetBuildingPicName(buildingType).Contains(BuildingGlowSuffix);
    }

    /// <summary>
    /// The same level-1 sprite name with every "_glow" removed.
    /// </summary>
    public static string GetBuildingPicNameNoGlow(EntityType buildingType) {
        return GetBuildingPicName(buildingType).Replace(BuildingGlowSuffix, string.Empty);
    }
    #endregion
    #region Entities
    /// <summary>
    /// Shells and buildings are resolved first and ignore both mobile mode and big. Mobile mode
    /// then overrides four types. Everything else goes through the shared switch, and unknown types
    /// fall back to the localized "weapons_{0}_picture" key built from the entity name.
    /// </summary>
    public static string GetEntityPicName(EntityType entity, bool big = true)
    {
        if(Entity.EntityTypeToCategory(entity) == EntityCategory.Shell)
        {
            return GetShellIcon(entity);
        }
        if(Entity.EntityTypeToCategory(entity) == EntityCategory.Building)
        {
            return GetBuildingPicName(entity);
        }
        if(AppGlobalVariables.MobileUI) {
            // Forcing big here also makes the shared switch below pick big variants in mobile mode
            // for types the mobile switch doesn't list.
            big = true;
            switch(entity) {
                case EntityType.Pilot:
                    return "pilot-big";
                case EntityType.Worker:
                    return "worker-big";
                case EntityType.Spy:
                    return "spy-big";
                case EntityType.Experiance:
                    return "ico - star";
            }
        }
        switch(entity)
        {
            case EntityType.Minerals:
                return "crystals";
            case EntityType.Microchip:
                return "microchip_ico";
            case EntityType.Minibot:
                return big ? "minibot_icon_big" : "minibot-icon";
            case EntityType.Pilot:
                return big ? "pilot-big" : "ico - resource pilot";
            case EntityType.Worker:
                return big ? "worker-big" : "ico - resource worker";
            case EntityType.Spy:
                return big ? "spy-big" : "ico - resource spy";
            case EntityType.Fighter:
                return "FIGHTERS";
            case EntityType.Deuterium:
                return big ? "deyteriy_icon-big" : "deyteriy-icon";
            case EntityType.Credits:
                return "credit_ico";
            case EntityType.Tritium:
                return big ? "tritiy-big" : "tritiy";
            case EntityType.NukePlant:
                return "zavod-2";
            case EntityType.Surprise:
                return "art_ (13)";
            case EntityType.Energy:
                return "ico - resource energy";
            case EntityType.DeuteriumDiscount:
            case EntityType.TritiumDiscount:
            case EntityType.CreditsDiscount:
                return "Sale_V";
            case EntityType.Experiance:
                return "ico - star general level";
            default:
                return AstroLordsLocalization.getFormat("weapons_{0}_picture", Entity.EntityTypeToName(entity));
        }
    }
    /// <summary>
    /// In mobile mode the listed resource, currency and people types use MobileAtlas, and
    /// everything else, including shells and buildings, uses MobileIconsAtlas. On desktop, shells,
    /// cards and buildings use HangarAtlas, PremiumService uses PremiumAtlas, and the rest use
    /// MainGUIAtlas.
    /// </summary>
    public static UIAtlas GetEntityAtlas(EntityType entity)
    {
        if(AppGlobalVariables.MobileUI) {
            switch (entity) {
                case EntityType.Deuterium:
                case EntityType.Tritium:
                case EntityType.Credits:
                case EntityType.DeuteriumDiscount:
                case EntityType.TritiumDiscount:
                case EntityType.CreditsDiscount:
                case EntityType.Worker:
                case EntityType.Spy:
                case EntityType.Pilot:
                case EntityType.Microchip:
                case EntityType.Minibot:
                case EntityType.Minerals:
                case EntityType.Energy:
                    return GetAtlasByName(MobileAtlas);
                default:
                    return GetAtlasByName(MobileIconsAtlas);
            }
        }
        if (Entity.EntityTypeToCategory(entity) == EntityCategory.Shell)
        {
            return GetAtlasByName(HangarAtlas);
        }
        if(Entity.EntityTypeToCategory(entity) == EntityCategory.Card)
        {
            return GetAtlasByName(HangarAtlas);
        }
        if(Entity.EntityTypeToCategory(entity) == EntityCategory.Building)
        {
            return GetAtlasByName(HangarAtlas);
        }
        if(entity == EntityType.PremiumService)
        {
            return GetAtlasByName(PremiumAtlas);
        }
        return GetAtlasByName(MainGUIAtlas);
    }

    /// <summary>
    /// Atlas and sprite are chosen separately from the same type, and the name always takes the
    /// default big variant.
    /// </summary>
    public static void SetEntityIcon(UISprite sprite, EntityType type)
    {
        sprite.atlas = GetEntityAtlas(type);
        sprite.spriteName = GetEntityPicName(type);
    }

    /// <summary>
    /// Categories without a picture log a message and return an empty sprite name.
    /// </summary>
    public static string GetEntityCategoryPicName(EntityCategory category)
    {
        switch(category)
        {
            case EntityCategory.Microchip:
                return "microchip_ico";
            case EntityCategory.Minibot:
                return "minibot_icon_big";
            case EntityCategory.Shell:
                return "ico - resource shels";
            case EntityCategory.Resource:
                return "crystals";
            case EntityCategory.People:
                return "cyborgs";
            default:
                Debug.Log(string.Format("picture for category {0} not set", category));
                return string.Empty;
        }
    }
    #endregion
    #region IdentifiableItemViews (Card, Ship, Improve, Officer)
    /// <summary>
    /// For most types the item name is formatted into a localized image key. Contract always uses
    /// one fixed sprite, and unsupported types log an error and return empty.
    /// </summary>
    public static string GetIdentifyableEntityPicName(EntityType entity, string name)
    {
        switch (entity)
        {
            case EntityType.Improve:
                return AstroLordsLocalization.getImageFormat("improves_{0}_picture", name);
            case EntityType.Officer:
                return AstroLordsLocalization.getImageFormat("officers_{0}_picture", name);
            case EntityType.Artifact:
                return AstroLordsLocalization.getImageFormat("artifacts_{0}_picture", name);
            case EntityType.QuestCard:
                return AstroLordsLocalization.getImageFormat("CARD_QUESTS_{0}_picture", name);
            case EntityType.Contract:
                return "contract_icon";
            case EntityType.Pack:
                return AstroLordsLocalization.getImageFormat("weapons_{0}_picture", name);
            default:
                Debug.LogError("IdentifiableItemView cant show item of type " + entity);
                return string.Empty;
        }
    }
    /// <summary>
    /// Unlisted advisors log a warning and return an empty sprite name.
    /// </summary>
    public static string GetAdvisorPicName(Advisors advisor)
    {
        switch(advisor)
        {
            case Advisors.MAIN:
                return "main_adv";
            case Advisors.SPY:
                return "spy_adv";
            case Advisors.EXPLORER:
                return "explorer";
            case Advisors.SCIENTIST:
                return "scientist";
            case Advisors.BUILDER:
                return "builder";
            case Advisors.MILITARIST:
                return "military";
            case Advisors.DIPLOMAT:
                return "diplomacy";
            case Advisors.PRODUCER:
                return "production";
            default:
                Debug.LogWarning("No picture set for advisor = " + advisor);
                return string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// HangarAtlas on desktop and MobileAtlas in mobile mode.
    /// </summary>
    public static UIAtlas GetDefaultAtlas()
    {
        if(AppGlobalVariables.MobileUI) {
            return GetAtlasByName(MobileAtlas);
        }
        return GetAtlasByName(HangarAtlas);
    }

    #region Science
    /// <summary>
    /// The science name is placed into the localized "sciences_{0}_picture" key.
    /// </summary>
    public static string GetSciencePicName(string name)
    {
        return AstroLordsLocalization.getFormat("sciences_{0}_picture", name);
    }

    /// <summary>
    /// Every science uses the same atlas; only the mode decides which one.
    /// </summary>
    public static UIAtlas GetSciencePicAtlas(string name)
    {
        if(AppGlobalVariables.MobileUI) {
            return GetAtlasByName(MobileIconsAtlas);
        }
        return GetAtlasByName("ScienceAtlas");
    }
    #endregion


    #region Shells (Weapons)
    public static string GetShellIcon(EntityType shellType)
    {
        // The key is built from the shell's entity name and checked before lookup. A missing key
        // gives UnderConstruction instead of a raw key.
        string key = string.Format("WEAPONS_{0}_PICTURE", Entity.EntityTypeToName(shellType));
        if(AstroLordsLocalization.KeyExists(key))
        {
            return AstroLordsLocalization.getValue(key);
        }
        return UnderConstruction;
    }
    #endregion

    #region Ships
    /// <summary>
    /// The three boss types use fixed icons. Other ship types are formatted into the
    /// "ships_{0}_ICON" image key by their enum value.
    /// </summary>
    public static string GetShipIcon(ShipType shipType) {
        switch (shipType) {
            case ShipType.BOSS_FIRST:
                return "boss_ico1";
            case ShipType.BOSS_SECOND:
                return "boss_ico2";
            case ShipType.BOSS_THIRD:
                return "boss_ico3";
            default:
                return AstroLordsLocalization.getImageFormat("ships_{0}_ICON", shipType);
        }
    }

    /// <summary>
    /// Sets the large ship sprite on the given UISprite. In mobile mode, alien ships use fixed
    /// names and other ships get a composed name, and the method returns before MakePixelPerfect.
    /// On desktop a fixed table is used, and an unlisted type leaves spriteName unchanged but still
    /// resizes it.
    /// </summary>
    public static void SetBigImageForShip(ShipType shipType, UISprite _shipIcon)
    {
        if(AppGlobalVariables.MobileUI) {
            string name;
            switch (shipType) {
                case ShipType.ALIEN_SCOUT:
                    name = "Scout_alien";
                    break;
                case ShipType.ALIEN_FRIGATE:
                    name = "Frigate_alien";
                    break;
                case ShipType.ALIEN_DESTROYER:
                    name = "Destroyer_alien";
                    break;
                case ShipType.ALIEN_CRUISER:
                    name = "Cruiser_alien";
                    break;
                case ShipType.ALIEN_BATTLESHIP:
                    name = "Battleship_alien";
                    break;
                case ShipType.ALIEN_TITAN:
                    name = "Titan_alien";
                    break;
                case ShipType.ALIEN_ATLANTIS:
                    name = "Atlanntic_alien";
                    break;
                default:
                    int i = -1;
                    // A regular ship uses its numeric enum value, and a premium ship uses its
                    // premium index plus one. For example, premium index 0 gives
                    // "Ship1_LVLUP_PREMIUM", and a regular type with value 3 gives
                    // "Ship3_LVLUP_icon".
                    bool premium = ShipConfig.IsShipPremium(shipType);
                    if (!premium)
                        i = (int)shipType;
                    else
                        i = ShipConfig.PremiumShipInd(shipType) + 1;
                    name = string.Format("Ship{0}_LVLUP_{1}", i, premium ? "PREMIUM" : "icon");
                    break;
            }
            _shipIcon.spriteName = name;
            return;
        }
        switch (shipType)
        {
            case ShipType.SCOUT:
                _shipIcon.spriteName = "Ship1_LVLUP_icon";
                break;
            case ShipType.FRIGATE:
                _shipIcon.spriteName = "Ship2_LVLUP_icon";
                break;
            case ShipType.DESTROYER:
                _shipIcon.spriteName = "Ship3_LVLUP_icon";
                break;
            case ShipType.CRUISER:
                _shipIcon.spriteName = "Ship4_LVLUP_icon";
                break;
            case ShipType.BATTLESHIP:
                _shipIcon.spriteName = "Ship5_LVLUP_icon";
                break;
            case ShipType.TITAN:
                _shipIcon.spriteName = "Ship6_LVLUP_icon";
                break;
            case ShipType.ATLANTIS:
                _shipIcon.spriteName = "Ship7_LVLUP_icon";
                break;
            case ShipType.PREMIUM_SCOUT:
                _shipIcon.spriteName = "Ship1_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_FRIGATE:
                _shipIcon.spriteName = "Ship2_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_DESTROYER:
                _shipIcon.spriteName = "Ship3_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_CRUISER:
                _shipIcon.spriteName = "Ship4_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_BATTLESHIP:
                _shipIcon.spriteName = "Ship5_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_TITAN:
                _shipIcon.spriteName = "Ship6_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_ATLANTIS:
                _shipIcon.spriteName = "Ship7_LVLUP_PREMIUM";
                break;
            case ShipType.ALIEN_SCOUT:
                _shipIcon.spriteName = "Scout_alien";
                break;
            case ShipType.ALIEN_FRIGATE:
                _shipIcon.spriteName = "Frigate_alien";
                break;
            case ShipType.ALIEN_DESTROYER:
                _shipIcon.spriteName = "Destroyer_alien";
                break;
            case ShipType.ALIEN_CRUISER:
                _shipIcon.spriteName = "Cruiser_alien";
                break;
            case ShipType.ALIEN_BATTLESHIP:
                _shipIcon.spriteName = "Battleship_alien";
                break;
            case ShipType.ALIEN_TITAN:
                _shipIcon.spriteName = "Titan_alien";
                break;
            case ShipType.ALIEN_ATLANTIS:
                _shipIcon.spriteName = "Atlanntic_alien";
                break;
        }
        // Resizes the sprite to the native size of whatever sprite is now set.
        _shipIcon.MakePixelPerfect();
    }

    #endregion

    #region Currency (Resources)
    /// <summary>
    /// Mobile mode always uses the big icon. Unknown currencies fall into the CREDITS branch, since
    /// default shares that label.
    /// </summary>
    public static string GetCurrencyPicName(CurrencyType currency, bool big)
    {
        if(AppGlobalVariables.MobileUI) {
            big = true;
        }
        switch(currency)
        {
            case CurrencyType.CREDITS:
            default:
                return big ? "credit_ico" : "credits_ico";
            case CurrencyType.DEUTERIUM:
                return big ? "deyteriy_icon-big" : "deyteriy_icon-smal";
            case CurrencyType.TRITIUM:
                return big ? "tritiy-big" : "tritiy-icon";
        }
    }
    /// <summary>
    /// Every currency uses HangarAtlas.
    /// </summary>
    public static UIAtlas GetCurrencyPicAtlas(CurrencyType currency)
    {
        return GetAtlasByName(HangarAtlas);
    }
    /// <summary>
    /// Background tint per currency, with unknown values treated as credits. Credits give (0,
    /// 200/255 ≈ 0.78, 1), deuterium gives magenta, and tritium gives green.
    /// </summary>
    public static Color GetCurrencyBackground(CurrencyType currency)
    {
        switch(currency)
        {
            case CurrencyType.CREDITS:
            default:
                return new Color(0, 200.0f / 255, 1);
            case CurrencyType.DEUTERIUM:
                return new Color(1, 0, 1);
            case CurrencyType.TRITIUM:
                return new Color(0, 1, 0);
        }
    }
    #endregion

    public static string GetWeaponBubblePicName(EntityType shellType)
    {
        // The weapon's configured sector indexes HangarConstants.kQuarterColors. A type with no
        // config gives an empty name.
        WeaponConfigInfo conf = WeaponConfig.Instance.GetConfig(shellType);
        if(conf == null)
        {
            return string.Empty;
        }
        return HangarConstants.kQuarterColors[conf.sector];
    }

    /// <summary>
    /// Converts the slot index to a sector, passing false as the second argument, then uses the
    /// same colour table as the overload above.
    /// </summary>
    public static string GetWeaponBubblePicName(int slotInd)
    {
        return HangarConstants.kQuarterColors[(int)WeaponConfigInfo.SlotIndToSector(slotInd, false)];
    }


    /// <summary>
    /// Reads the card cover type from the enhancement config for this item key and formats it into
    /// a localized picture key.
    /// </summary>
    public static string GetCardPicName(string identifiableItemName)
    {
        return AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", AppFacade.ConfigController.enhancementConfigByKey(identifiableItemName).cardCoverType);
    }

    /// <summary>
    /// CONSTRUCTIONS and any unlisted category share the default sprite, which is why default is
    /// listed first with no case of its own.
    /// </summary>
    public static string GetWeaponCategoryPicName(WeaponCategory category)
    {
        switch(category)
        {
            default:
                return "constructions";
            case WeaponCategory.EXTRICATION:
                return "outgoing";
            case WeaponCategory.LASERS:
                return "lasers";
            case WeaponCategory.ROCKETS:
                return "rockets";
        }
    }
    #region Lords
    /// <summary>
    /// Same localized key as GetLordIcon, so both return the same sprite.
    /// </summary>
    public static string GetLordIconFullHeight(EntityType lordType)
    {
        return AstroLordsLocalization.getFormat("lords_{0}_picture", Entity.EntityTypeToName(lordType));
    }
    public static string GetLordIcon(EntityType lordType)
    {
        return AstroLordsLocalization.getFormat("lords_{0}_picture", Entity.EntityTypeToName(lordType));
    }

    /// <summary>
    /// For example, expFactor 2 looks up the key "BonusExperience_2_PICTURE".
    /// </summary>
    public static string GetExperiencePicture(int expFactor)
    {
        return AstroLordsLocalization.getFormat("BonusExperience_{0}_PICTURE", expFactor);
    }
    #endregion
    #region BaseIcons
    /// <summary>
    /// The base type's enum name is formatted into the localized "Asteroids_{0}_picture" key.
    /// </summary>
    public static string GetBaseIconPicName(BasesConfig.BaseType baseType)
    {
        return AstroLordsLocalization.getFormat("Asteroids_{0}_picture", baseType);
    }

    //mobile related methods
    public static string GetBuildingPictureName(EntityType buildingType, int level, BasesConfig.BaseType shownBase) {
        // On desktop the sprite depends on level and the given base type. In mobile mode the
        // config's single SpriteName is used, and level and shownBase are ignored.
        string picture = null;
        var conf =  Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType);
        if(!AppGlobalVariables.MobileUI) {
            picture = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType).DefaultBuildingUIModels.GetSpriteNameForLevelAndBaseType(level, shownBase);
        }
        else {
            picture = conf.SpriteName;
        }
        return picture;
    }

    public static void SetBuildingPicture(EntityType buildingType, UISprite sprite) {
        // The atlas follows the mode, but the sprite is always the config's SpriteName. The tint
        // depends on whether the level-1 picture for the shown base carries the glow suffix.
        var conf = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType);

        string atlasName = AppGlobalVariables.MobileUI ? MobileIconsAtlas : conf.AtlasName;

        sprite.atlas = GetAtlasByName(atlasName);
        sprite.spriteName = conf.SpriteName;
        sprite.color = GetBuildingPicGlow(buildingType) ? AppGlobalConstants.DeuteriumColor : Color.white;
    }

    /// <summary>
    /// Uses the base type currently shown in BaseView2.
    /// </summary>
    public static string GetBuildingPictureName(EntityType buildingType, int level) {
        return GetBuildingPictureName(buildingType, level, BaseView2.ShownBase.Type);
    }

    /// <summary>
    /// Reports whether the picture name contains "_glow" and returns it without the suffix. For
    /// example, "x_glow" gives glow = true and "x".
    /// </summary>
    public static string GetBuildingPictureName(EntityType buildingType, int level, out bool glow) {
        string buildingPictureName = GetBuildingPictureName(buildingType, level);
        glow = buildingPictureName.IndexOf(BuildingGlowSuffix) != -1;
        buildingPictureName = buildingPictureName.Replace(BuildingGlowSuffix, string.Empty);
        return buildingPictureName;
    }
    #endregion

    /// <summary>
    /// Battle icon sprite, chosen by mode.
    /// </summary>
    public static string BattleSymbolSpriteName {
        get {
            return AppGlobalVariables.MobileUI ? "BATTLE_BIG" : "arena-btn-l";
        }
    }

    #region improves data
    /// <summary>
    /// Substring checks run in order and the first match wins. A predicate holding both "RESOURCE"
    /// and "LASER" therefore gets the minerals icon, and "ROCKETS" matches "ROCKET". Unmatched
    /// predicates give an empty name, and a null predicate throws NullReferenceException at the
    /// first Contains.
    /// </summary>
    public static string GetBuffPredicatePictureName(string buffPredicate)
    {
        if(buffPredicate.Contains("MINERALS") || buffPredicate.Contains("RESOURCE"))
        {
            return GetEntityPicName(EntityType.Minerals);
        }
        if(buffPredicate.Contains("SHELL"))
        {
            return GetEntityCategoryPicName(EntityCategory.Shell);
        }
        if(buffPredicate.Contains("MINIBOT"))
        {
            return GetEntityPicName(EntityType.Minibot);
        }
        if(buffPredicate.Contains("MICROCHIP"))
        {
            return GetEntityPicName(EntityType.Microchip);
        }
        if(buffPredicate.Contains("ENERGY"))
        {
            return GetEntityPicName(EntityType.Energy);
        }
        if(buffPredicate.Contains("RESEARCH"))
        {
            return GetEntityPicName(EntityType.Science);
        }
        if(buffPredicate.Contains("WEAPON_LIMIT"))
        {
            return WeaponLimitSpriteName;
        }
        if(buffPredicate.Contains("HEALTH_LIMIT"))
        {
            return StarbaseHPSpriteName;
        }
        if(buffPredicate.Contains("BOMBER"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.EXTRICATION);
        }
        if(buffPredicate.Contains("ROCKET"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.ROCKETS);
        }
        if(buffPredicate.Contains("DISINTEGRATOR"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.CONSTRUCTIONS);
        }
        if(buffPredicate.Contains("LASER"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.LASERS);
        }
        // Either habitat or people capacity predicates map to the people category icon.
        if(buffPredicate.Contains("HABITAT") || buffPredicate.Contains("PEOPLE/CAPACITY"))
        {
            return GetEntityCategoryPicName(EntityCategory.People);
        }
        if(buffPredicate.Contains("LOTS_LIMIT"))
        {
            return "max-limit";
        }
        if(buffPredicate.Contains("ACCURACY"))
        {
            return AccuracySpriteName;
        }
        if(buffPredicate.Contains("OPENED"))
        {
            return AIUsesWeaponSpriteName;
        }
        // Slot-limit predicates are told apart only by whether they also mention OFFICER or
        // ARTIFACT. Any earlier match takes precedence.
        if(buffPredicate.Contains("SLOT_LIMIT") && buffPredicate.Contains("OFFICER"))
        {
            return OfficerSlotsSpriteName;
        }
        if(buffPredicate.Contains("SLOT_LIMIT") && buffPredicate.Contains("ARTIFACT"))
        {
            return ArtifactSlotsSpriteName;
        }
        if(buffPredicate.Contains("BULLET_FACTOR"))
        {
            return GetEntityCategoryPicName(EntityCategory.Shell);
        }
        if(buffPredicate.Contains("DAMAGE_FACTOR"))
        {
            return "BATTLE_BIG";
        }
        return string.Empty;
    }

    /// <summary>
    /// Fixed sprite names for buff pictures that have no entity or category icon of their own.
    /// </summary>
    public static readonly string WeaponLimitSpriteName = "cargo_icon";
    public static readonly string StarbaseHPSpriteName = "clean-w";
    public static readonly string RadarRadiusSpriteName = "radar_icon";
    public static readonly string AccuracySpriteName = "INTELLIGENCE_BIG";
    public static readonly string OfficerSlotsSpriteName = "generals-panel";
    public static readonly string ArtifactSlotsSpriteName = "ico - star";
    public static readonly string AIUsesWeaponSpriteName = "ignor-user";

    #endregion

    /// <summary>
    /// Same desktop table as SetBigImageForShip for regular and premium ships, with no alien or
    /// mobile handling. Other types leave spriteName as it was before resizing.
    /// </summary>
    public static void SetNeedImageForShip(ShipType typeShip, UISprite shipSprite)
    {
        switch (typeShip)
        {
            case ShipType.SCOUT:
                shipSprite.spriteName = "Ship1_LVLUP_icon";
                break;
            case ShipType.FRIGATE:
                shipSprite.spriteName = "Ship2_LVLUP_icon";
                break;
            case ShipType.DESTROYER:
                shipSprite.spriteName = "Ship3_LVLUP_icon";
                break;
            case ShipType.CRUISER:
                shipSprite.spriteName = "Ship4_LVLUP_icon";
                break;
            case ShipType.BATTLESHIP:
                shipSprite.spriteName = "Ship5_LVLUP_icon";
                break;
            case ShipType.TITAN:
                shipSprite.spriteName = "Ship6_LVLUP_icon";
                break;
            case ShipType.ATLANTIS:
                shipSprite.spriteName = "Ship7_LVLUP_icon";
                break;
            case ShipType.PREMIUM_SCOUT:
                shipSprite.spriteName = "Ship1_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_FRIGATE:
                shipSprite.spriteName = "Ship2_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_DESTROYER:
                shipSprite.spriteName = "Ship3_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_CRUISER:
                shipSprite.spriteName = "Ship4_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_BATTLESHIP:
                shipSprite.spriteName = "Ship5_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_TITAN:
                shipSprite.spriteName = "Ship6_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_ATLANTIS:
                shipSprite.spriteName = "Ship7_LVLUP_PREMIUM";
                break;
        }
        shipSprite.MakePixelPerfect();
    }

    #region premium service
    public static string PilotSkillToPremiumShipSprite(string pilotSkillName)
    {
        // Only the last character is read as the ship level. For example, "x3" gives
        // "Ship3_LVLUP_PREMIUM". A non-digit last character throws FormatException, and an empty
        // name throws IndexOutOfRangeException.
        int shipLevel = int.Parse(pilotSkillName[pilotSkillName.Length - 1].ToString());
        return string.Format("Ship{0}_LVLUP_PREMIUM",shipLevel);
    }
    #endregion

    #region language utils
    /// <summary>
    /// Matches two-letter upper-case codes exactly. Lower case or other codes get
    /// UnderConstruction.
    /// </summary>
    public static string LanguageSprite(string language) {
        switch(language) {
            case "DE": return "germany";
            case "EN": return "united_kingdom";
            case "FR": return "france";
            case "PL": return "poland";
            case "RU": return "russia";
            case "TR": return "turkey";
            default: return AtlasManager.UnderConstruction;
        }
    }
    #endregion

    #region Missions
    /// <summary>
    /// Returns an icon only in mobile mode, where mission types are grouped into five sprites and
    /// unlisted types get the last one. On desktop it always returns an empty name.
    /// </summary>
    public static string GetMissionTypePicName(MissionType type) {
        if(AppGlobalVariables.MobileUI) {
            switch(type) {
                case MissionType.ROBBERY:
                case MissionType.CAPTURE:
                case MissionType.NONE:
                    return "attack-icon copyWHITE";
                case MissionType.CAPTURE_EMPTY_ASTEROID:
                    return "base-iconWHITE";
                case MissionType.ATTACK_ASSISTANCE:
                case MissionType.SUPPORT:
                case MissionType.LORDS_RELOCATION:
                    return "ship-help-iconWHITE";
                case MissionType.PIRATE_RAID:
                case MissionType.ESPIONAGE:
                case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
                case MissionType.SPIES_EVACUATION:
                    return "new-spy-icon-WHITE";
                default:
                    return "research-icon-WHITE";
            }
        }
        return string.Empty;
    }
    #endregion
    #endregion
}
