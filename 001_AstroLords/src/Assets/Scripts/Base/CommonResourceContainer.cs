/*
 * Maps game enums to asset-bundle paths, loads the prefabs through DLC.Load, and either returns
 * them or creates instances. Asteroid prefabs are chosen by base type and size. The star-map
 * lookup reuses the small asteroid prefabs for asteroid entities and gives other entities their
 * own paths. Starbases are built from weapon count, size and base type, and are taken from Pool
 * when the prefab carries a BuildingView. Weapons are picked by index through
 * GetStarbaseWeaponPath. A failed load is logged and returns null, so callers have to handle null.
 */
using UnityEngine;
using AstroLords.Domain;
using AstroLords.UI.Oort;
using Assets.Scripts.Clean.Configuration;

namespace Assets.Scripts.Base
{
    public class CommonResourceContainer
    {
        #region Костыли (чтобы не плодить новые ассеты)

        public static BaseAsteroid CreateAsteroidInstance(BasesConfig.BaseType type, bool isSmall = false)
        {
            // GetAsteroidPrefab returns null when the load fails or the prefab has no
            // BaseAsteroid, and that null is handed on to Instantiate.
            BaseAsteroid prefab = GetAsteroidPrefab(type, isSmall);
            return ClassUtils.Instantiate(prefab, true) as BaseAsteroid;
        }

        public static Transform CreateOortStarbaseDisabled()
        {
            // Loaded from the Resources folder, not through DLC like the rest of this class.
            return (Object.Instantiate(Resources.Load("OortStarbaseDisabled")) as GameObject).transform;
        }

        #endregion

        #region Base

        public static BaseAsteroid GetAsteroidPrefab(BasesConfig.BaseType type, bool isSmall)
        {
            // Every path starts from this folder; the switch below appends the subfolder and
            // prefab name and picks the bundle. Example: SECONDARY_2 with isSmall gives
            // BaseAsteroids/Small/Asteroid_Secondary_Default_Small from bundle AsteroidsSmall.
            string path = "BaseAsteroids/";
            string assetBundleName = null;

            if (isSmall)
            {
                // Small prefabs come from bundle AsteroidsSmall, except EMPTY, which comes from
                // the Other folder in AsteroidsOther.
                switch (type)
                {
                    case BasesConfig.BaseType.MAIN_DEFAULT:
                        path += "Small/Asteroid_Main_Default_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_1:
                        path += "Small/Asteroid_Main_Premium_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_2:
                        path += "Small/Asteroid_Main_Premium_2_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_3:
                        path += "Small/Asteroid_Main_Premium_3_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    // The three secondary levels share one prefab; only the premium secondaries
                    // have their own.
                    case BasesConfig.BaseType.SECONDARY_1:
                    case BasesConfig.BaseType.SECONDARY_2:
                    case BasesConfig.BaseType.SECONDARY_3:
                        path += "Small/Asteroid_Secondary_Default_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_1:
                        path += "Small/Asteroid_Secondary_Premium_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_2:
                        path += "Small/Asteroid_Secondary_Premium_2_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_3:
                        path += "Small/Asteroid_Secondary_Premium_3_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.ALIEN:
                        path += "Small/Alien_Asteroid_Small";
                        assetBundleName = "AsteroidsSmall";
                        break;
                    case BasesConfig.BaseType.EMPTY:
                        path += "Other/Crystal_Asteroid";
                        assetBundleName = "AsteroidsOther";
                        break;
                    // An unlisted type only logs here. The load below still runs with the bare
                    // folder path and a null bundle name, and if nothing loads, the method logs
                    // again and returns null.
                    default:
                        Debug.LogError("Asteroid prefab not found.");
                        break;
                }
            }
            else
            {
                // Large prefabs come from bundle AsteroidsBase, except ALIEN and EMPTY, which load
                // from AsteroidsOther even though EMPTY's path is in the Base folder.
                switch (type)
                {
                    case BasesConfig.BaseType.MAIN_DEFAULT:
                        path += "Base/Asteroid_Main_Default";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_1:
                        path += "Base/Asteroid_Main_Premium";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_3:
                        path += "Base/Asteroid_Main_Premium_3";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.MAIN_PREMIUM_2:
                        path += "Base/Asteroid_Main_Premium_2";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_1:
                    case BasesConfig.BaseType.SECONDARY_2:
                    case BasesConfig.BaseType.SECONDARY_3:
                        path += "Base/Asteroid_Secondary_Default";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_1:
                        path += "Base/Asteroid_Secondary_Premium";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_2:
                        path += "Base/Asteroid_Secondary_Premium_2";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.SECONDARY_PREMIUM_3:
                        path += "Base/Asteroid_Secondary_Premium_3";
                        assetBundleName = "AsteroidsBase";
                        break;
                    case BasesConfig.BaseType.ALIEN:
                        path += "Other/Alien_Asteroid";
                        assetBundleName = "AsteroidsOther";
                        break;
                    case BasesConfig.BaseType.EMPTY:
                        path += "Base/Crystal_Asteroid";
                        assetBundleName = "AsteroidsOther";
                        break;
                    default:
                        Debug.LogError("Asteroid prefab not found.");
                        break;
                }
            }
            // The as cast turns a missing asset, or an asset that is not a GameObject, into null,
            // which the check below catches.
            GameObject asteroidPrefab = DLC.Load(path, assetBundleName) as GameObject;
            if (asteroidPrefab == null)
            {
                Debug.Log("Path: " + path + "; assetBundleName: " + assetBundleName);
                Debug.LogError(string.Format("Prefab for asteroid {0} not set", type.ToString()));
                return null;
            }
            // GetComponent returns null when the prefab has no BaseAsteroid, and that null is
            // returned as is.
            return asteroidPrefab.GetComponent<BaseAsteroid>();

        }

        public static GameObject GetSunPrefab()
        {
            // The sun prefab sits in the same OORTassets bundle as the star-map objects.
            return DLC.Load(@"OORTassets/Sun/Sun", "OORTassets") as GameObject;
        }
        #endregion

        #region Oort

        private static string GetZoomedName(bool isZoomed)
        {
            return isZoomed ? "Near" : "Far";
        }

        /// <summary>
        /// Returns the prefab transform for a star-map entity. Asteroid entities return the small
        /// asteroid prefab directly, and the rest load a path from bundle OORTassets. The near flag
        /// changes the result only for ALIEN_ASTEROID, EXPLORATION_MISSION and MISSION.
        /// </summary>
        public static Transform GetOortZoomedResourcePrefab(StarMapEntity starMapEntity, bool near)
        {
            string path = string.Empty;
            string assetBundleName = string.Empty;
            switch (starMapEntity)
            {
                // A player's asteroid is drawn with the same Star prefab that a far alien asteroid
                // uses below.
                case StarMapEntity.USER_ASTEROID:
                    path = @"OORTassets/NotZoomedResources/Star";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.BLUE_NEBULA:
                    path = @"OORTassets/Nebulas/BlueNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.CYAN_NEBULA:
                    path = @"OORTassets/Nebulas/CyanNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.VIOLETE_NEBULA:
                    path = @"OORTassets/Nebulas/VioleteNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.GREEN_NEBULA:
                    path = @"OORTassets/Nebulas/GreenNebula";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.UNDEFINED_OBJECT:
                    path = @"OORTassets/MystAsteroid/MystAsteroid";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.MAIN_ASTEROID_DEFAULT:
                    // These cases return before the shared load at the end, so its null check and
                    // log do not cover them; .transform is read directly from GetAsteroidPrefab's
                    // result.
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_DEFAULT, true).transform;
                case StarMapEntity.MAIN_ASTEROID_PREMIUM_1:
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_PREMIUM_1, true).transform;
                case StarMapEntity.MAIN_ASTEROID_PREMIUM_2:
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_PREMIUM_2, true).transform;
                case StarMapEntity.MAIN_ASTEROID_PREMIUM_3:
                    return GetAsteroidPrefab(BasesConfig.BaseType.MAIN_PREMIUM_3, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_DEFAULT:
                    // The default secondary entity uses SECONDARY_1, which shares its prefab with
                    // SECONDARY_2 and SECONDARY_3.
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_1, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_PREMIUM_1:
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_PREMIUM_1, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_PREMIUM_2:
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_PREMIUM_2, true).transform;
                case StarMapEntity.SECONDARY_ASTEROID_PREMIUM_3:
                    return GetAsteroidPrefab(BasesConfig.BaseType.SECONDARY_PREMIUM_3, true).transform; 
                case StarMapEntity.ALIEN_ASTEROID:
                    // Only when zoomed in does an alien asteroid get its own small model; from
                    // afar it falls through to the Star prefab.
                    if (near)
                    {
                        return GetAsteroidPrefab(BasesConfig.BaseType.ALIEN, true).transform;
                    }
                    path = @"OORTassets/NotZoomedResources/Star";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.EMPTY_ASTEROID:
                    return GetAsteroidPrefab(BasesConfig.BaseType.EMPTY, true).transform;
                case StarMapEntity.OBELISK:
                    path = @"OORTassets/Obelisk/Obelisk";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.ASTEROID_FRAGMENTS:
                    path = @"OORTassets/ShattersAsteroid/ShattersAsteroid";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.SHIP_FRAGMENTS:
                    path = @"OORTassets/ShattersShips/ShattersShips";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.TRADE_STATION:
                    path = @"OORTassets/Trade station/TradeStation";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.TRITIUM_BOSS:
                    path = @"OORTassets/TritiumBoss/TritiumBoss";
                    assetBundleName = "OORTassets";
                    break;
                case StarMapEntity.UNKNOWN:
                    path = @"OORTassets/EmptyStar/EmptyStar";
                    assetBundleName = "OORTassets";
                    break;
                // Near picks the current-position variant of the mission line prefab.
                case StarMapEntity.EXPLORATION_MISSION:
                    if (near)
                    {
                        path = "OORTassets/MissionsLines/hex_explorationMission_currentPosition";
                        assetBundleName = "OORTassets";
                    }
                    else
                    {
                        path = "OORTassets/MissionsLines/hex_explorationMission";
                        assetBundleName = "OORTassets";
                    }
                    break;
                case StarMapEntity.MISSION:
                    if (near)
                    {
                        path = "OORTassets/MissionsLines/mission_currentPosition";
                        assetBundleName = "OORTassets";
                    }
                    else
                    {
                        path = "OORTassets/MissionsLines/mission";
                        assetBundleName = "OORTassets";
                    }
                    break;
            }

            GameObject prefab = DLC.Load(path, assetBundleName) as GameObject;
            // Logs the path that failed and returns null; callers must check before using the
            // transform.
            if (prefab == null)
            {
                Debug.LogError("Cant find OortZoomedResource prefab " + path);
                return null;
            }

            return prefab.transform;
        }

        #endregion Oort

        #region GalaxyScreen

        /// <summary>
        /// Возвращает игровой объект, созданный по префабу базы для боя или для ангара
        /// </summary>
        /// <param name="weaponsCount">количество оружия базы</param>
        /// <param name="isSmall">база (true) или ангар (false)</param>
        /// <param name="baseType">тип астероида</param>
        /// <param name="starbaseType">тип базы</param>
        public static GameObject CreateStarbaseInstance(int weaponsCount, bool isSmall, BasesConfig.BaseType baseType, EntityType starbaseType)
        {
            // The path is Starbases/, then Base or Hangar, then ALIEN for alien bases, then
            // BasePremium for a premium base in the small variant only, then Starbase plus the
            // weapon count. Example: 3 weapons, isSmall, ALIEN and StarbasePremium give
            // Starbases/Base/ALIEN/BasePremium/Starbase3 from bundle StarbasesBase. With isSmall
            // false the result is Starbases/Hangar/ALIEN/Starbase3 from StarbasesHangar.
            string path = null;
            string assetBundleName = null;
            string additionalPath = string.Empty;
            if (baseType == BasesConfig.BaseType.ALIEN)
            {
                // ToString yields the enum member name, so the alien subfolder is named ALIEN.
                additionalPath = "/" + baseType.ToString();
            }
            if (isSmall)
            {
                string premiumPath = starbaseType == EntityType.StarbasePremium ? "/BasePremium" : string.Empty;
                path = "Starbases/Base" + additionalPath + premiumPath + "/Starbase" + weaponsCount;
                assetBundleName = "StarbasesBase";
            }
            else
            {
                path = "Starbases/Hangar" + additionalPath + "/Starbase" + weaponsCount;
                assetBundleName = "StarbasesHangar";
            }
            GameObject prefab = DLC.Load(path, assetBundleName) as GameObject;

            if (prefab == null)
            {
                // Returns null without creating anything; the log shows only the weapon count, not
                // the path.
                Debug.LogError("Cant find starbase prefab #" + weaponsCount);
                return null;
            }

            BuildingView mo = prefab.GetComponent<BuildingView>();
            GameObject go;
            // Init on the prefab sets the fields BuildingView.EqualsTo compares before the prefab
            // is handed to Pop, and Init again on the returned object gives it the same values.
            // The upgrade index is weaponsCount - 1: 4 weapons give 3, while 0 weapons give -1,
            // which makes AnimationExists false.
            if (mo != null && Pool.Instance != null)
            {
                mo.Init(starbaseType, weaponsCount - 1, baseType, false);
                go = Pool.Instance.Pop(mo).gameObject;
                mo = go.GetComponent<BuildingView>();
                mo.Init(starbaseType, weaponsCount - 1, baseType, false);
            }
            else
            {
                // Without a BuildingView on the prefab or without a Pool instance, a fresh copy is
                // instantiated instead.
                go = ClassUtils.Instantiate(prefab, true) as GameObject;
            }
            return go;
        }

        [System.Obsolete]
        public static StarbaseWeaponView CreateStarbaseWeapon(WeaponSector type)
        {
            // Maps a sector to Riffle_01 for Basic through Riffle_05 for Unique, always in the
            // Hangar folder of bundle StarbasesWeaponsLarge; a sector outside the switch leaves
            // only the folder path.
            string path = "StarbaseWeapons/Hangar/";

            switch(type)
            {
                case WeaponSector.Basic:
                    path += "Riffle_01";
                    break;
                case WeaponSector.Level1:
                    path += "Riffle_02";
                    break;
                case WeaponSector.Level2:
                    path += "Riffle_03";
                    break;
                case WeaponSector.Level3:
                    path += "Riffle_04";
                    break;
                case WeaponSector.Unique:
                    path += "Riffle_05";
                    break;
            }
            Debug.Log("Loading starbase weapon: " + path);
            GameObject prefab = DLC.Load(path, "StarbasesWeaponsLarge") as GameObject;

            if (prefab == null)
            {
                Debug.LogError("Cant find prefab for starbase weapon for sector " + type.ToString());
                return null;
            }

            StarbaseWeaponView starbaseWeaponPrefab = prefab.GetComponent<StarbaseWeaponView>();

            return ClassUtils.Instantiate(starbaseWeaponPrefab, false) as StarbaseWeaponView;

        }

        public static StarbaseWeaponView CreateStarbaseWeapon(int weaponIndex, bool isSmall, bool isAlien)
        {
            string path;
            string assetBundleName;
            // isSmall is passed as fightOrHangarModel, so true loads the Battle model and false
            // loads the Hangar model.
            GetStarbaseWeaponPath(weaponIndex, isSmall, isAlien, out path, out assetBundleName);

            GameObject prefab = DLC.Load(path, assetBundleName) as GameObject;

            if (prefab == null)
            {
                // Logs both the index and the path, and returns null when no prefab loads.
                Debug.LogError("Cant find prefab for starbase weapon with ind = " + weaponIndex + " path=" + path);
                return null;
            }

            StarbaseWeaponView starbaseWeaponPrefab = prefab.GetComponent<StarbaseWeaponView>();

            return ClassUtils.Instantiate(starbaseWeaponPrefab, true) as StarbaseWeaponView;
        }

        /// <summary>
        /// Возвращает имя префаба оружия
        /// </summary>
        /// <param name="weaponInd"> индекс оружия. 0 - это общее, которое нельзя строить. Остальные индексы соответствуют индексу в массиве видов строений с учетом этого сдвига</param>
        /// <param name="fightOrHangarModel">база или ангар</param>
        public static void GetStarbaseWeaponPath(int weaponInd, bool fightOrHangarModel, bool isAlien, out string path, out string assetBundleName)
        {
            // The folder and bundle come from fightOrHangarModel, then isAlien adds an ALIEN
            // subfolder, then the index picks the file. The index order differs from the file
            // order: 0 maps to Riffle_06, 4 to Riffle_05 and 5 to Riffle_04. Example: index 4,
            // battle and alien give StarbaseWeapons/Battle/ALIEN/Riffle_05 in bundle
            // StarbaseWeaponsSmall.
            if (fightOrHangarModel)
            {
                path = "StarbaseWeapons/Battle/";
                assetBundleName = "StarbaseWeaponsSmall";
            }
            else
            {
                path = "StarbaseWeapons/Hangar/";
                assetBundleName = "StarbasesWeaponsLarge";
            }
           
            if (isAlien)
            {
                path = path + "ALIEN/";
            }

            // An index outside 0 to 5 appends no file name, so the path stays at its folder.
            switch (weaponInd)
            {
                case 0:
                    path = path + "Riffle_06";
                    break;
                case 1:
                    path += "Riffle_01";
                    break;
                case 2:
                    path += "Riffle_02";
                    break;
                case 3:
                    path += "Riffle_03";
                    break;
                case 4:
                    path += "Riffle_05";
                    break;
                case 5:
                    path += "Riffle_04";
                    break;
            }
        }

        public static StarbaseWeaponView CreateStarbaseDestroyedWeaponGameObject()
        {
            // One destroyed-weapon prefab in bundle StarbaseWeaponsCommon serves every weapon type
            // and base. The loaded asset goes straight into Instantiate, and the copy's
            // StarbaseWeaponView is returned.
            string path = "StarbaseWeapons/Common/Destroyed_Riffle";

            return ((ClassUtils.Instantiate(DLC.Load(path, "StarbaseWeaponsCommon"), false)) as GameObject).GetComponent<StarbaseWeaponView>();
        }
        #endregion
    }
}
