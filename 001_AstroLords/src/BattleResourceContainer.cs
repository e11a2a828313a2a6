/*
 * Supplies the battle scene with prefab instances: asteroids, shells, constructions, ship and
 * starbase prefabs, status effects and explosions. Most prefabs are assigned in the Inspector and
 * handed out through Pool.Instance.Pop. Ship, starbase and starbase-weapon prefabs are instead
 * loaded by resource path through DLC.Load. Awake publishes the component as the static Instance
 * and creates the root objects that shells and constructions are parented under, so every getter
 * that reparents needs Awake to have run first. Several getters pick a prefab by EntityType from
 * Inspector lists and fall back to a default prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.Base;
using AstroLords.Configs;
using AstroLords.Domain.Config;
using Battle;
using Battle.Effects.View;
using Battle.Weapons;
using UnityEngine;

/// <summary>
/// Instance is overwritten by whichever copy runs Awake last and set to null in OnDestroy, so code
/// reading it after destruction gets null.
/// </summary>
public class BattleResourceContainer : MonoBehaviour
{
    /// <summary>
    /// Template LineRenderer copied by CreateShellTrajectoryPreview; it is never popped from the
    /// pool.
    /// </summary>
    [SerializeField]
    private LineRenderer _projectileTrajectory;
    /// <summary>
    /// Each asteroid array holds interchangeable variants and a getter picks one at random, so any
    /// array a getter uses must hold at least one element or the index lookup throws.
    /// </summary>
    [SerializeField]
    private PoolItem[] _smallDiamondAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _mediumDiamondAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _largeDiamondAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _metalAsteroidPrefabPool;

    [SerializeField]
    private PoolItem[] _rockSmallAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _rockMediumAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _rockLargeAsteroidPrefabPool;

    [SerializeField]
    private PoolItem[] _fireSmallAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _fireMediumAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _fireLargeAsteroidPrefabPool;

    [SerializeField]
    private PoolItem[] _iceSmallAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _iceMediumAsteroidPrefabPool;
    [SerializeField]
    private PoolItem[] _iceLargeAsteroidPrefabPool;

    /// <summary>
    /// Mine and radioactive pod asteroids each have a single prefab, with no variants or size
    /// grades.
    /// </summary>
    [SerializeField] 
    private PoolItem _radioactivePodPrefab;
    [SerializeField] 
    private PoolItem _mineAsteroidPrefab;
    [SerializeField]
    private Texture2D _noiseTexture;
    [SerializeField]
    private PoolItem _healingEffect;
    [SerializeField]
    private PoolItem _disappearingBlink;
    [SerializeField]
    private PoolItem _shellsCollizionPrefab;
    [SerializeField]
    private ShieldHitView _shieldHitView;

    /// <summary>
    /// Surprise asteroids are matched by EntityType here; a type with no entry uses
    /// _otherSurprisesAsteroidPrefab instead.
    /// </summary>
    [SerializeField] 
    private List<EntityTypeAsteroidPair> _surpriseAsteroidPrefabs;
    [SerializeField] 
    private PoolItem _otherSurprisesAsteroidPrefab;
    
    /// <summary>
    /// The team shield materials are plain public fields; no method in this class reads them.
    /// </summary>
    public Material RedTeamShieldInner;
    public Material RedTeamShieldOuter;
    public Material BlueTeamShieldInner;
    public Material BlueTeamShieldOuter;

    [SerializeField]
    private PoolItem _constructionsShellPrefab;
    [SerializeField]
    private BarrierView _constructionBarrierPrefab;
    [SerializeField]
    private BlackHoleView _constructionBlackHolePrefab;
    [SerializeField]
    private BlackHoleView _starbasePortalPrefab;
    [SerializeField]
    private BlackHoleView _questMarkerPrefab;

    [SerializeField]
    private LinedEffectView _deathRayShellPrefab;

    [SerializeField]
    private SlowLaser _slowLaserYellowShellPrefab;
    [SerializeField]
    private SlowLaser _slowLaserRedShellPrefab;

    [SerializeField]
    private MineView _minePrefab;
    [SerializeField]
    private PoolItem _mineExplosionPrefab;

    [SerializeField]
    private MegaNuke _megaNukePrefab;
    [SerializeField]
    private MiniMegaNuke _miniMegaNukePrefab;

    [SerializeField]
    private PoolItem _bombersPrefab;
    [SerializeField]
    private PoolItem _fightersPrefab;

    [SerializeField]
    private EffectOnShipView _blindnessPrefab;
    [SerializeField]
    private EffectOnShipView _unlimEnergyPrefab;
    [SerializeField]
    private EffectOnShipView _invulnerabilityPrefab;
    [SerializeField]
    private EffectOnShipView _afterJoinInvulnerabilityPrefab;
    [SerializeField]
    private DisabilityView _disabilityPrefab;
    [SerializeField]
    private DisabilityView _bogOnShipPrefab;
    [SerializeField]
    private ZoneEffectView _immobilizerZonePrefab;
    [SerializeField]
    private ZoneEffectView _bogZonePrefab;

    [SerializeField]
    private TeleportPortalView _teleportPortalPrefab;
    [SerializeField]
    private PoolItem _teleportEffectPrefab;

    [SerializeField]
    private PoolItem _explosion;
    [SerializeField]
    private PoolItem _missileExplosion;
    [SerializeField] 
    private PoolItem _shipIsDestroyEffect;
    [SerializeField]
    private PoolItem _shipExplosionMedium;
    [SerializeField]
    private PoolItem _shipExplosionSmall;
    
    [SerializeField]
    private PoolItem _subSpaceShipOverlayModel;
    
    /// <summary>
    /// Selects among the three ship-destruction prefabs in GetDestoryShipEffect.
    /// </summary>
    public enum ExplosionSize
    {
        Big,
        Medium,
        Small
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the container wakes and after it
    /// is destroyed.
    /// </summary>
    public static BattleResourceContainer Instance { get; private set; }

    /// <summary>
    /// Root objects created in Awake; the shell and construction getters reparent their results
    /// under these, grouping them in the scene hierarchy.
    /// </summary>
    private GameObject _shellsParentObject;
    private GameObject _constructionsParentObject;
    private GameObject _playersParentObject;

    /// <summary>
    /// An Inspector-editable pair mapping an EntityType to a surprise-asteroid prefab;
    /// [Serializable] lets Unity show and save it inside a list.
    /// </summary>
    [Serializable]
    public class EntityTypeAsteroidPair
    {
        public EntityType Type;
        public PoolItem Asteroid;
    }

    /// <summary>
    /// Pair shared by RegularShellViewPrefabs and ExplosionViewPrefabs to map an EntityType to a
    /// pooled prefab.
    /// </summary>
    [Serializable]
    public class EntityTypePoolItemKeyVal
    {
        public EntityType shellType;
        public PoolItem Prefab;
    }
    /// <summary>
    /// Lookups scan the whole list without stopping, so if one EntityType appears twice the later
    /// entry wins; a type with no entry gets defaultRegularShellPrefab.
    /// </summary>
    public List<EntityTypePoolItemKeyVal> RegularShellViewPrefabs;
    public PoolItem defaultRegularShellPrefab;

    [Serializable]
    public class MomentalLaserShellViewsKeyVal
    {
        public EntityType shellType;
        public LinedEffectView Prefab;
    }
    /// <summary>
    /// Same lookup rule as the regular shells: the last match wins, and otherwise
    /// defaultMomentalLaserPrefab is used.
    /// </summary>
    public List<MomentalLaserShellViewsKeyVal> MomentalLaserViewPrefabs;
    public LinedEffectView defaultMomentalLaserPrefab;

    /// <summary>
    /// Used by GetExplosionGameObject with the same last-match-wins rule and defaultExplosionPrefab
    /// as the fallback.
    /// </summary>
    public List<EntityTypePoolItemKeyVal> ExplosionViewPrefabs;
    public PoolItem defaultExplosionPrefab;
    
    void Awake()
    {
        // Any getter that reparents would throw a NullReferenceException if called before this
        // method, because the root fields are still null.
        Instance = this;

        // new GameObject(name) creates these roots at the scene top level, not as children of this
        // container.
        _shellsParentObject = new GameObject("Shells");
        _constructionsParentObject = new GameObject("Constructions");
        _playersParentObject = new GameObject("Players");
    }

    void OnDestroy()
    {
        // Clears the static reference so Instance no longer points at a destroyed component.
        Instance = null;
    }

    /// <summary>
    /// Picks a random prefab variant for the four size-graded asteroid kinds and pops it from the
    /// pool. Any other AsteroidType logs an error and returns null.
    /// </summary>
    PoolItem GetAsteroidInstanceBySize(AsteroidType type, int size)
    {
        PoolItem[] smallPool;
        PoolItem[] mediumPool;
        PoolItem[] largePool;
        switch (type)
        {
            case AsteroidType.DIAMOND:
                smallPool = _smallDiamondAsteroidPrefabPool;
                mediumPool = _mediumDiamondAsteroidPrefabPool;
                largePool = _largeDiamondAsteroidPrefabPool;
                break;
            case AsteroidType.ROCK:
                smallPool = _rockSmallAsteroidPrefabPool;
                mediumPool = _rockMediumAsteroidPrefabPool;
                largePool = _rockLargeAsteroidPrefabPool;
                break;
            case AsteroidType.FIRE:
                smallPool = _fireSmallAsteroidPrefabPool;
                mediumPool = _fireMediumAsteroidPrefabPool;
                largePool = _fireLargeAsteroidPrefabPool;
                break;
            case AsteroidType.ICE:
                smallPool = _iceSmallAsteroidPrefabPool;
                mediumPool = _iceMediumAsteroidPrefabPool;
                largePool = _iceLargeAsteroidPrefabPool;
                break;
            default:
                Debug.LogError("No asteroids for type = " + type);
                return null;
        }

        PoolItem prefab;
        // Size buckets: up to 12 is small, 13 to 17 is medium, and 18 and above is large. For
        // example, size 15 fails the first test and passes the second, so a medium variant is
        // chosen.
        if (size <= 12)
        {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the index
            // runs from 0 to Length - 1.
            prefab = smallPool[UnityEngine.Random.Range(0, smallPool.Length)];
        }
        else if (size <= 17)
        {
            prefab = mediumPool[UnityEngine.Random.Range(0, mediumPool.Length)];
        }
        else
        {
            prefab = largePool[UnityEngine.Random.Range(0, largePool.Length)];
        }

        return Pool.Instance.Pop(prefab);
    }

    /// <summary>
    /// Entry point for spawning an asteroid view. Surprise asteroids are chosen by surprizeType,
    /// the four graded kinds by size, and metal, mine and radioactive pod by type alone. Size is
    /// ignored for every kind except the graded ones.
    /// </summary>
    public PoolItem GetRandomAsteroidGameObject(AsteroidType type, int size, EntityType surprizeType)
    {
        PoolItem prefab = null;
        PoolItem go;
        if (type == AsteroidType.SURPRISE)
        {
            // Unlike the shell lookups, the first matching entry wins here, because the loop
            // returns on the first hit.
            foreach (var asteroid in _surpriseAsteroidPrefabs)
            {
                if (asteroid.Type == surprizeType)
                {
                    go = Pool.Instance.Pop(asteroid.Asteroid);
                    // Renames the popped object to mark it as a surprise asteroid in the
                    // hierarchy.
                    go.gameObject.name = String.Format("SurpriseAsteroidWith{0}", type);
                    return go;
                }
            }
            go = Pool.Instance.Pop(_otherSurprisesAsteroidPrefab);
            go.gameObject.name = String.Format("SurpriseAsteroidWith{0}", type);
            return go;
        }
        if (type == AsteroidType.DIAMOND
            || type == AsteroidType.ROCK
            || type == AsteroidType.ICE
            || type == AsteroidType.FIRE)
        {
            return GetAsteroidInstanceBySize(type, size);
        }
        if (type == AsteroidType.METAL)
        {
            // Metal asteroids have one variant array with no size grading.
            prefab = _metalAsteroidPrefabPool[UnityEngine.Random.Range(0, _metalAsteroidPrefabPool.Length)];
            return Pool.Instance.Pop(prefab);
        }
        else if (type == AsteroidType.MINE)
        {
            return Pool.Instance.Pop(_mineAsteroidPrefab);
        }
        else if (type == AsteroidType.RADIOACTIVE_POD)
        {
            return Pool.Instance.Pop(_radioactivePodPrefab);
        }

        // Reached only for an AsteroidType not handled above. prefab is still null at this point,
        // so such a type throws InvalidOperationException.
        if (prefab == null)
        {
            throw new InvalidOperationException("prefab is null");
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Maps a ship type to a resource path under "Ships/Battle/" and loads it with DLC.Load using
    /// the "ShipsBattle" tag. The method returns the ShipBase component of the object DLC.Load
    /// gives back; no instantiation happens here.
    /// </summary>
    public ShipBase GetShipPrefab(AstroLords.Domain.ShipType inType)
    {
        string path = "Ships/Battle/";
        switch (inType)
        {
            // Folder names group the ship families (Alien, Boss, Drone, Player, Other). Premium
            // player ships use the same file name with a " prem" suffix; for example,
            // PREMIUM_SCOUT loads "Ships/Battle/Player/SCOUT prem".
            case AstroLords.Domain.ShipType.ALIEN_ATLANTIS:
                path += "Alien/ALIEN_ATLANTIS";
                break;
            case AstroLords.Domain.ShipType.ALIEN_BATTLESHIP:
                path += "Alien/ALIEN_BATTLESHIP";
                break;
            case AstroLords.Domain.ShipType.ALIEN_CRUISER:
                path += "Alien/ALIEN_CRUISER";
                break;
            case AstroLords.Domain.ShipType.ALIEN_DESTROYER:
                path += "Alien/ALIEN_DESTROYER";
                break;
            case AstroLords.Domain.ShipType.ALIEN_FRIGATE:
                path += "Alien/ALIEN_FRIGATE";
                break;
            case AstroLords.Domain.ShipType.ALIEN_SCOUT:
                path += "Alien/ALIEN_SCOUT";
                break;
            case AstroLords.Domain.ShipType.ALIEN_TITAN:
                path += "Alien/ALIEN_TITAN";
                break;
            case AstroLords.Domain.ShipType.BOSS_FIRST:
                path += "Boss/Boss1";
                break;
            case AstroLords.Domain.ShipType.BOSS_SECOND:
                path += "Boss/Boss2";
                break;
            case AstroLords.Domain.ShipType.BOSS_THIRD:
                path += "Boss/Boss3";
                break;
            case AstroLords.Domain.ShipType.CRAZY_DRONE:
                path += "Drone/CRAZY_DRONE";
                break;
            case AstroLords.Domain.ShipType.SHIELD_DAMAGE_DRONE:
                path += "Drone/DAMAGE_SHIELD_DRONE";
                break;
            case AstroLords.Domain.ShipType.SHIELD_HEALING_DRONE:
                path += "Drone/HEALING_SHIELD_DRONE";
                break;
            case AstroLords.Domain.ShipType.HEALTH_DAMAGE_LASER_DRONE:
                path += "Drone/HEALTH_DAMAGE_LASER_DRONE";
                break;
            case AstroLords.Domain.ShipType.HEALING_DRONE:
                path += "Drone/HEALING_DRONE";
                break;
            case AstroLords.Domain.ShipType.MOMENTAL_LASER_DRONE:
                path += "Drone/MOMENTAL_LASER_DRONE";
                break;
            case AstroLords.Domain.ShipType.WORM_LASER_DRONE:
                path += "Drone/WORM_LASER_DRONE";
                break;
            case AstroLords.Domain.ShipType.ATLANTIS:
                path += "Player/ATLANTIS";
                break;
            case AstroLords.Domain.ShipType.PREMIUM_ATLANTIS:
                path += "Player/ATLANTIS prem";
                break;
            case AstroLords.Domain.ShipType.BATTLESHIP:
                path += "Player/BATTLESHIP";
                break;
            case AstroLords.Domain.ShipType.PREMIUM_BATTLESHIP:
                path += "Player/BATTLESHIP prem";
                break;
            case AstroLords.Domain.ShipType.CRUISER:
                path += "Player/CRUISER";
                break;
            case AstroLords.Domain.ShipType.PREMIUM_CRUISER:
                path += "Player/CRUISER prem";
                break;
            case AstroLords.Domain.ShipType.DESTROYER:
                path += "Player/DESTROYER";
                break;
            case AstroLords.Domain.ShipType.PREMIUM_DESTROYER:
                path += "Player/DESTROYER prem";
                break;
            case AstroLords.Domain.ShipType.FRIGATE:
                path += "Player/FRIGATE";
                break;
            case AstroLords.Domain.ShipType.PREMIUM_FRIGATE:
                path += "Player/FRIGATE prem";
                break;
            case AstroLords.Domain.ShipType.SCOUT:
                path += "Player/SCOUT";
                break;
            case AstroLords.Domain.ShipType.PREMIUM_SCOUT:
                path += "Player/SCOUT prem";
                break;
            case AstroLords.Domain.ShipType.TITAN:
                path += "Player/TITAN";
                break;
            case AstroLords.Domain.ShipType.PREMIUM_TITAN:
                path += "Player/TITAN prem";
                break;
            case AstroLords.Domain.ShipType.ALLOSAURUS:
                path += "Other/Allosaurus";
                break;
            case AstroLords.Domain.ShipType.ANKYLOSAURUS:
                path += "Other/Ankylosaurus";
                break;
            case AstroLords.Domain.ShipType.BACTROSAURUS:
                path += "Other/Bactrosaurus";
                break;
            case AstroLords.Domain.ShipType.BRACHIOSAURUS:
                path += "Other/Brachiosaurus";
                break;
            case AstroLords.Domain.ShipType.BRONTOSAURUS:
                path += "Other/Brontosaurus";
                break;
            case AstroLords.Domain.ShipType.COMPSOGNATHUS:
                path += "Other/Compsognathus";
                break;
            case AstroLords.Domain.ShipType.DIPLODOCUS:
                path += "Other/Diplodocus";
                break;
            case AstroLords.Domain.ShipType.PACHYCEPHALOSAURUS:
                path += "Other/Pachycephalosaurus";
                break;
            case AstroLords.Domain.ShipType.PARASAUROLOPHUS:
                path += "Other/Parasaurolophus";
                break;
            case AstroLords.Domain.ShipType.PLESIOSAURUS:
                path += "Other/Plesiosaurus";
                break;
            case AstroLords.Domain.ShipType.PTERODACTYL:
                path += "Other/Pterodactyl";
                break;
            case AstroLords.Domain.ShipType.RAPTOR:
                path += "Other/Raptor";
                break;
            case AstroLords.Domain.ShipType.SPINOSAURUS:
                path += "Other/Spinosaurus";
                break;
            case AstroLords.Domain.ShipType.STEGOSAURUS:
                path += "Other/Stegosaurus";
                break;
            case AstroLords.Domain.ShipType.TRICERATOPS:
                path += "Other/Triceratops";
                break;
            case AstroLords.Domain.ShipType.TYRANNOSAURUSA:
                path += "Other/Tyrannosaurus";
                break;
            // An unmapped type only logs a warning and still tries to load the bare
            // "Ships/Battle/" path. A failed load then logs an error and returns null.
            default:
                Debug.LogWarning("No such key: " + inType);
                break;
        }

        GameObject prefab = DLC.Load(path, "ShipsBattle") as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Couldn't find ship prefab of type " + inType);
            return null;
        }
        return prefab.GetComponent<ShipBase>();
    }

    /// <summary>
    /// Chooses the starbase file by weapon count rather than by level directly; the count comes
    /// from StarbaseBase.GetStarbaseWeaponsCountByLevel. For example, if that returns 3 for an
    /// alien base, the path is "Starbases/Battle/ALIEN/Starbase3".
    /// </summary>
    public StarbaseBase GetStarbasePrefab(int level, bool isAlien)
    {
        StarbaseConfig config = ConfigController.Instance.getConfig<StarbaseConfig>();
        int numWeapons = StarbaseBase.GetStarbaseWeaponsCountByLevel(level, EntityType.Starbase);
        // Alien bases live in an ALIEN subfolder; other bases use the Battle folder itself.
        string alienPostfix = isAlien ? "/ALIEN" : string.Empty;
        string prefabPath = "Starbases/Battle" + alienPostfix + "/Starbase" + numWeapons;
        Debug.Log("Loading starbase: " + prefabPath);
        GameObject prefab = DLC.Load(prefabPath, "StarbasesBattle") as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Cant find starbase prefab for level " + level);
            return null;
        }
        return prefab.GetComponent<StarbaseBase>();
    }

    /// <summary>
    /// Diagnostic dump: loads the six non-alien starbase prefabs Starbase1 to Starbase6 and logs
    /// each model's weapon mount positions and serialized colliders as one JSON document. Nothing
    /// is returned or stored; the output exists only in the log.
    /// </summary>
    public void LogStarbaseModelDependentConfig()
    {
        CommandData command = new CommandData();

        ArrayList outArray = new ArrayList();
        StarbaseConfig config = ConfigController.Instance.getConfig<StarbaseConfig>();
        // starbaseLevel is a zero-based index here, so index 0 loads Starbase1 and index 5 loads
        // Starbase6.
        for (int starbaseLevel = 0; starbaseLevel < 6; starbaseLevel++)
        {
            string prefabPath = "Starbases/Battle/Starbase" + (starbaseLevel + 1);
            GameObject prefab = DLC.Load(prefabPath, "StarbasesBattle") as GameObject;
            StarbaseBase targetPrefab = prefab.GetComponent<StarbaseBase>();
            Vector3 starbasePos = targetPrefab.transform.position;

            ArrayList array = new ArrayList();
            // The inclusive bound reads starbaseLevel + 1 weapon mounts, which matches the number
            // in the prefab name. A prefab with fewer WeaponParents would throw here.
            for (int i = 0; i <= starbaseLevel; i++)
            {
                Vector3 weaponPos = targetPrefab.GetComponent<StarbaseView>().WeaponParents[i].position;
                // Positions are made relative to the prefab root, rounded, and z is dropped. For
                // example, a mount at (13.6, 4.2, 0) on a root at (10, 5, 0) becomes x = 4, y =
                // -1.
                weaponPos -= starbasePos;
                CommandData commandPoint = new CommandData();
                commandPoint.SetInt("x", Mathf.RoundToInt(weaponPos.x));
                commandPoint.SetInt("y", Mathf.RoundToInt(weaponPos.y));
                array.Add(commandPoint);
            }
            // outArray becomes a list of six lists, one per model, each holding x/y points under
            // "starbaseWeaponPositions".
            outArray.Add(array);
        }
        command.SetArray("starbaseWeaponPositions", outArray);

        // The second pass reloads the same six prefabs and collects each model's colliders, in
        // serialized form, under "starbaseColliders".
        outArray = new ArrayList();
        for (int starbaseLevel = 0; starbaseLevel < 6; starbaseLevel++)
        {
            string prefabPath = "Starbases/Battle/Starbase" + (starbaseLevel + 1);
            GameObject prefab = DLC.Load(prefabPath, "StarbasesBattle") as GameObject;
            StarbaseBase targetPrefab = prefab.GetComponent<StarbaseBase>();
            Vector3 starbasePos = targetPrefab.transform.position;

            ArrayList array = new ArrayList();
            var colliders = targetPrefab.GetComponent<StarbaseView>().GetColliders();
            for (int i = 0; i < colliders.Count; i++)
            {                
                array.Add(colliders[i].Serialize());
            }
            outArray.Add(array);
        }
        command.SetArray("starbaseColliders", outArray);
        Debug.Log(command.ToJson());
    }

    /// <summary>
    /// Starbase weapons are not pooled. The prefab is loaded by the path and tag that
    /// CommonResourceContainer.GetStarbaseWeaponPath produces, and a new copy is made through
    /// ClassUtils.Instantiate. Returns null after logging if the prefab can't be loaded.
    /// </summary>
    public StarbaseWeaponView CreateStarbaseWeapon(int weaponIndex, bool isAlien)
    {
        string path;
        string tag;
        CommonResourceContainer.GetStarbaseWeaponPath(weaponIndex, true, isAlien, out path, out tag);

        GameObject prefab = DLC.Load(path, tag) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Cant find prefab for starbase weapon ind = " + weaponIndex + " path=" + path);
            return null;
        }
        StarbaseWeaponView targetPrefab = prefab.GetComponent<StarbaseWeaponView>();

        return ClassUtils.Instantiate(targetPrefab, false) as StarbaseWeaponView;
    }

    /// <summary>
    /// Mines, shells, lasers, nukes, bombers and fighters are parented under the Shells root after
    /// popping.
    /// </summary>
    public MineView GetMineGameObject()
    {
        // The as cast yields null if the popped item is not a MineView, and the next line would
        // then throw.
        MineView go = Pool.Instance.Pop(_minePrefab) as MineView;
        go.transform.parent = _shellsParentObject.transform;
        return go;        
    }

    /// <summary>
    /// Chooses the prefab for a shell type from RegularShellViewPrefabs, falling back to
    /// defaultRegularShellPrefab.
    /// </summary>
    public PoolItem GetRegularShellGameObject(EntityType shellType)
    {
        PoolItem prefab = defaultRegularShellPrefab;
        // There is no break, so scanning continues past a match and the last matching entry in the
        // list is used.
        foreach (var pair in RegularShellViewPrefabs)
        {
            if (pair.shellType == shellType)
            {
                prefab = pair.Prefab;
            }
        }
        PoolItem go = Pool.Instance.Pop(prefab);
        go.transform.parent = _shellsParentObject.transform;
        return go;
    }

    public PoolItem GetConstructionShellGameObject()
    {
        PoolItem go = Pool.Instance.Pop(_constructionsShellPrefab);
        go.transform.parent = _shellsParentObject.transform;
        return go;        
    }

    /// <summary>
    /// Constructions (barrier, black hole, starbase portal and destination marker) go under the
    /// Constructions root rather than Shells.
    /// </summary>
    public BarrierView GetConstructionBarrierGameObject()
    {
        BarrierView go = Pool.Instance.Pop(_constructionBarrierPrefab) as BarrierView;
        go.transform.parent = _constructionsParentObject.transform;
        return go;
    }

    public BlackHoleView GetConstructionBlackHoleGameObject()
    {
        BlackHoleView go = Pool.Instance.Pop(_constructionBlackHolePrefab) as BlackHoleView;
        go.transform.parent = _constructionsParentObject.transform;
        return go;
    }

    public BlackHoleView CreateStarbasePortalGameObject()
    {
        BlackHoleView go = Pool.Instance.Pop(_starbasePortalPrefab) as BlackHoleView;
        go.transform.parent = _constructionsParentObject.transform;
        return go;
    }

    /// <summary>
    /// Uses the _questMarkerPrefab BlackHoleView, so the destination marker has the same view type
    /// as black holes and portals.
    /// </summary>
    public BlackHoleView CreateDestinationMarker()
    {
        BlackHoleView go = Pool.Instance.Pop(_questMarkerPrefab) as BlackHoleView;
        go.transform.parent = _constructionsParentObject.transform;
        return go;
    }
    
    /// <summary>
    /// Same last-match lookup as regular shells, over MomentalLaserViewPrefabs with
    /// defaultMomentalLaserPrefab as the fallback.
    /// </summary>
    public LinedEffectView GetMomentalLaserGameObject(EntityType shellType)
    {
        LinedEffectView prefab = defaultMomentalLaserPrefab;
        foreach (var pair in MomentalLaserViewPrefabs)
        {
            if (pair.shellType == shellType)
            {
                prefab = pair.Prefab;
            }
        }
        LinedEffectView go = Pool.Instance.Pop(prefab) as LinedEffectView;
        go.transform.parent = _shellsParentObject.transform;
        return go;        
    }

    public LinedEffectView GetDeathRayGameObject()
    {
        LinedEffectView go = Pool.Instance.Pop(_deathRayShellPrefab) as LinedEffectView;
        go.transform.parent = _shellsParentObject.transform;
        return go;        
    }

    /// <summary>
    /// Uses the yellow slow-laser prefab; the healing laser below uses the red one with the same
    /// SlowLaser type.
    /// </summary>
    public SlowLaser GetSlowLaserGameObject()
    {
        SlowLaser go = Pool.Instance.Pop(_slowLaserYellowShellPrefab) as SlowLaser;
        go.transform.parent = _shellsParentObject.transform;
        return go;
    }

    public SlowLaser GetHealingLaserGameObject()
    {
        SlowLaser go = Pool.Instance.Pop(_slowLaserRedShellPrefab) as SlowLaser;
        go.transform.parent = _shellsParentObject.transform;
        return go;
    }

    /// <summary>
    /// MegaNuke and MiniMegaNuke prefabs are both handed out as Nuke.
    /// </summary>
    public Nuke GetMegaNukeGameObject()
    {
        Nuke go = Pool.Instance.Pop(_megaNukePrefab) as Nuke;
        go.transform.parent = _shellsParentObject.transform;
        return go;        
    }

    public Nuke GetMiniMegaNukeGameObject()
    {
        Nuke go = Pool.Instance.Pop(_miniMegaNukePrefab) as Nuke;
        go.transform.parent = _shellsParentObject.transform;
        return go;        
    }

    public PoolItem GetBombersGameObject()
    {
        PoolItem go = Pool.Instance.Pop(_bombersPrefab);
        go.transform.parent = _shellsParentObject.transform;
        return go;
    }

    public PoolItem GetFightersGameObject()
    {
        PoolItem go = Pool.Instance.Pop(_fightersPrefab);
        go.transform.parent = _shellsParentObject.transform;
        return go;
    }

    /// <summary>
    /// Unlike shells, explosions and the effects that follow are returned without reparenting.
    /// </summary>
    public PoolItem GetMineExplosionGameObject()
    {
        return Pool.Instance.Pop(_mineExplosionPrefab);
    }

    /// <summary>
    /// Returns null when debug switch 2 is on, so callers must accept a null explosion. Otherwise
    /// the prefab comes from ExplosionViewPrefabs, with the last match winning and
    /// defaultExplosionPrefab as the fallback.
    /// </summary>
    public PoolItem GetExplosionGameObject(EntityType shellType)
    {
        if (DebugPanel.GetSwitchEnabled(2))
        {
            return null;
        }
        PoolItem prefab = defaultExplosionPrefab;
        foreach (var pair in ExplosionViewPrefabs)
        {
            if (pair.shellType == shellType)
            {
                prefab = pair.Prefab;
            }
        }
        return Pool.Instance.Pop(prefab);
    }

    /// <summary>
    /// Ship status effects are popped and cast to their view type; none of them is reparented here.
    /// </summary>
    public EffectOnShipView GetBlindnessEffect()
    {
        return Pool.Instance.Pop(_blindnessPrefab) as EffectOnShipView;
    }

    public EffectOnShipView GetUnlimEnergyEffect()
    {
        return Pool.Instance.Pop(_unlimEnergyPrefab) as EffectOnShipView;        
    }

    public EffectOnShipView GetInvulnerabilityEffect()
    {
        return Pool.Instance.Pop(_invulnerabilityPrefab) as EffectOnShipView;
    }

    public EffectOnShipView GetAfterJoinInvulnerabilityEffect()
    {
        return Pool.Instance.Pop(_afterJoinInvulnerabilityPrefab) as EffectOnShipView;
    }

    public DisabilityView GetDisabilityEffect()
    {
        return Pool.Instance.Pop(_disabilityPrefab) as DisabilityView;
    }

    public DisabilityView GetBogOnShipEffect()
    {
        return Pool.Instance.Pop(_bogOnShipPrefab) as DisabilityView;
    }

    /// <summary>
    /// Maps ExplosionSize to one of three destruction prefabs: Big uses _shipIsDestroyEffect, while
    /// Medium and Small use their own prefabs.
    /// </summary>
    public PoolItem GetDestoryShipEffect(ExplosionSize size)
    {
        PoolItem go = null;
        switch (size)
        {
            case ExplosionSize.Big:
                go = _shipIsDestroyEffect;
                break;

            case ExplosionSize.Medium:
                go = _shipExplosionMedium;
                break;

            case ExplosionSize.Small:
                go = _shipExplosionSmall;
                break;
        }

        // The variable is reused: it holds the prefab before Pop and the popped instance after.
        go = Pool.Instance.Pop(go);
        return go;
    }
    
    public PoolItem GetSubSpaceShipOverlayGameObject()
    {
        return Pool.Instance.Pop(_subSpaceShipOverlayModel);
    }
    
    public PoolItem CreateDisappearingBlink()
    {
        return Pool.Instance.Pop(_disappearingBlink);
    }

    /// <summary>
    /// Returns the assigned texture asset directly, without pooling it.
    /// </summary>
    public Texture2D GetNoiseTexture()
    {
        return _noiseTexture;
    }

    public PoolItem CreateHealingEffect()
    {
        return Pool.Instance.Pop(_healingEffect);
    }

    public ZoneEffectView GetImmobilizerZoneEffect()
    {
        return Pool.Instance.Pop(_immobilizerZonePrefab) as ZoneEffectView;
    }

    public ZoneEffectView GetBogZoneEffect()
    {
        return Pool.Instance.Pop(_bogZonePrefab) as ZoneEffectView;
    }

    public PoolItem CreateShellsCollizionEffect()
    {
        return Pool.Instance.Pop(_shellsCollizionPrefab);
    }

    public TeleportPortalView CreateTeleportPortalView()
    {
        return Pool.Instance.Pop(_teleportPortalPrefab) as TeleportPortalView;
    }

    public PoolItem CreateTeleportEffectView()
    {
        return Pool.Instance.Pop(_teleportEffectPrefab);
    }

    /// <summary>
    /// Returns null when no shield-hit prefab is assigned in the Inspector, so callers must check
    /// the result.
    /// </summary>
    public ShieldHitView CreateShieldHitView()
    {
        if (_shieldHitView != null)
        {
            return Pool.Instance.Pop(_shieldHitView) as ShieldHitView;
        }
        return null;
    }

    /// <summary>
    /// Counterpart of the Pool.Instance.Pop calls above: pooled items are handed back through Push.
    /// </summary>
    public void RemoveInstance(PoolItem poolItem)
    {
        Pool.Instance.Push(poolItem);
    }

    /// <summary>
    /// Objects not taken from the pool are destroyed with Unity's Destroy instead of being pushed
    /// back.
    /// </summary>
    public void RemoveInstance(GameObject gameObject)
    {
        Destroy(gameObject);
    }
    
    /// <summary>
    /// An Inspector field for the subspace view, popped from the pool like the other effects.
    /// </summary>
    [SerializeField]
    private SubspaceView _subspace;

    public SubspaceView CreateSubspaceInstance()
    {
        return Pool.Instance.Pop(_subspace) as SubspaceView;
    }

    /// <summary>
    /// An Inspector field for the dispel effect; it is handed out as a ScaledEffectOnShipView
    /// rather than a plain EffectOnShipView.
    /// </summary>
    [SerializeField]
    private ScaledEffectOnShipView _dispel;

    public ScaledEffectOnShipView CreateDispelInstance()
    {
        return Pool.Instance.Pop(_dispel) as ScaledEffectOnShipView;
    }

    /// <summary>
    /// A trajectory preview is a new LineRenderer copy made through ClassUtils.Instantiate, not a
    /// pooled object.
    /// </summary>
    public LineRenderer CreateShellTrajectoryPreview()
    {
        return ClassUtils.Instantiate(_projectileTrajectory, false) as LineRenderer;
    }
}
