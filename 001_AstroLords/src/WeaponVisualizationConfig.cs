/*
 * Turns a weapon's localized description template into display text by replacing placeholders such
 * as {WEAPON_DAMAGE}, {COOLDOWN} and {DURATION} with numbers taken from the weapon config and
 * adjusted by buffs. GetWeaponDescription is the public entry point. For each number it calls
 * GetWeaponsBuffable, which reads the base value from WeaponConfigInfo, builds filter predicates
 * with GetWeaponBuffablePredicate, runs the value through a short-lived BuffableFloat and returns
 * the buffed result. Each value is inserted with ReplaceWithColor, which wraps it in
 * "[E2E525]...[-]" colour markup. {DELAY} placeholders may carry an inline bracketed modifier,
 * which GetModifiedValue applies and ClearStringFromValue then removes. The constructor fills two
 * string dictionaries from CommandData and publishes the object through the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// Конфигурация для отображения пользовательские интерфейс информации об оружии.
/// </summary>
public class WeaponVisualizationConfig : BaseDataConfigInfo
{
    #region Private and protected fields

    /// <summary>
    /// Ключ для получения данных об параметрах пораженияя.
    /// </summary>
    private const string damageMinParamName = "damageMin";

    /// <summary>
    /// Hex цвет в котроый нужно покразить описание в окне создания оружия.
    /// </summary>
    private const string paramColor = "E2E525";

    /// <summary>
    /// Общие параметры для всех видов оружия.
    /// </summary>
    private Dictionary<string, string> _keysPerParams;

    /// <summary>
    /// Параметры для каждого вида оружия.
    /// </summary>
    private Dictionary<EntityType, Dictionary<string, string>> _keysPerParamsPerWeapon;

    #endregion

    #region Public members 

    /// <summary>
    /// Ссылка на единственный экземпляр в иерархии.
    /// </summary>
    public static WeaponVisualizationConfig Instance;

    #endregion

    #region Ctor

    /// <summary>
    /// Expects a "any" node that maps keys to strings, and a "specific" node whose keys are entity
    /// names, each holding its own key-to-string map. Every construction reassigns the static
    /// Instance.
    /// </summary>
    public WeaponVisualizationConfig(CommandData data)
        : base(data)
    {
        // Instance is assigned before any deserialization runs, so if a later step throws,
        // Instance still refers to this partly filled object.
        Instance = this;
        //Deserializing params
        DeserializeParams(data.GetCommandData("any"), out _keysPerParams);
        //Deserializing params per weapon
        var commonParams = data.GetCommandData("specific");
        _keysPerParamsPerWeapon = new Dictionary<EntityType, Dictionary<string, string>>();
        foreach (string strKey in commonParams.GetKeys())
        {
            // Each key under "specific" is converted with Entity.NameToEntityType. If two names
            // map to the same EntityType, the Add below throws, because Dictionary.Add rejects
            // duplicate keys.
            EntityType key = Entity.NameToEntityType(strKey);
            Dictionary<string, string> value;
            DeserializeParams(commonParams.GetCommandData(strKey), out value);
            _keysPerParamsPerWeapon.Add(key, value);
        }
    }

    /// <summary>
    /// Десериализация параметров.
    /// </summary>
    /// <param name="commandData"></param>
    /// <param name="currParams"></param>
    private void DeserializeParams(CommandData commandData, out Dictionary<string, string> currParams)
    {
        // A new dictionary is always created, so the out parameter is never null, even when the
        // node has no keys.
        currParams = new Dictionary<string, string>();
        foreach (string key in commandData.GetKeys())
        {
            // Dictionary.Add is used rather than the indexer, so a repeated key from GetKeys would
            // throw instead of overwriting.
            currParams.Add(key, commandData.GetString(key));
        }
    }

    #endregion

    /// <summary>
    /// Получение предиката для Базы, Заводов, Верфи в зависимости от пришедших параметров.
    /// </summary>
    /// <param name="playerId">Id игрока</param>
    /// <param name="baseId">Id базы</param>
    /// <param name="lordId">Id лорда</param>
    /// <param name="isStarbase">Флаг является ли объект верфью</param>
    /// <returns>Предикат</returns>
    private static PredicatesCollection GetWeaponBuffablePredicate(long playerId, long baseId, long lordId,
                                                                   bool isStarbase, EntityType shell)
    {
        // The player can be null; both branches below check for that and fall back to default
        // predicate values instead of failing.
        PlayerModel player = PlayerModel.GetPlayer(playerId);
        EntityType lordType = EntityType.Unknown;
        ShipType shipType = ShipType.NONE;
        var weaponConfig = WeaponConfigInfo.GetWeaponConfig(shell);
        // For a starbase, the lord-type predicate holds the starbase's building type. It becomes
        // None when the base or player can't be found, and the ship type is STARBASE in either
        // case.
        if (isStarbase)
        {
            var baseModel = player != null ? player.GetBaseModel(baseId) : null;
            if (baseModel != null)
            {
                lordType = baseModel.Starbase.BuildingType;
            }
            else
            {
                // The value here is None, not the initial Unknown, so predicates can tell "base
                // not found" apart from "lord not found".
                lordType = EntityType.None;
            }

            shipType = ShipType.STARBASE;
        }
        else
        {
            // For a lord, the lookup uses lordId with the flag set to true. A null lord leaves
            // lordType as Unknown and shipType as NONE.
            LordInfo lord = null;

            if (player != null)
            {
                lord = player.GetGeneralById(lordId, true);
            }

            // When the lord is stationed at a base, the caller's baseId is replaced by the lord's
            // own base id. The predicate then reflects where the lord actually is.
            if (lord != null && lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
            {
                baseId = lord.position.BaseId;
            }

            if (lord != null)
            {
                lordType = lord.type;
            }

            if (lord != null)
            {
                shipType = lord.ship.shipType;
            }
        }
        // The predicate chain always carries base id, lord id, lord type and ship type. Sector and
        // category are added only when a weapon config exists for the shell, and the weapon type
        // is appended last in both cases.
        PredicatesCollection predicates = new PredicatesCollection()
            .AddBaseId(baseId)
            .AddLordId(lordId)
            .AddLordType(lordType)
            .AddShipType(shipType);
        if (weaponConfig != null)
        {
            predicates = predicates
                .AddWeaponSectorIndex(weaponConfig.sector)
                .AddWeaponCategory(weaponConfig.category);
        }
        return predicates.AddWeaponType(shell);
    }

    /// <summary>
    /// Получение конфигурации оружия и подсчет изменений с использованием скиллов.
    /// </summary>
    /// <param name="propertyFromConfig">Свойство которое необходимо получить</param>
    /// <param name="playerId">Id игрока</param>
    /// <param name="baseId">Id базы</param>
    /// <param name="lordId">Id лорда</param>
    /// <param name="isStarbase">Флаг является ли объект верфью</param>
    /// <param name="shell">Тип оружия</param>
    /// <returns>Значение измененного свойства</returns>
    private static float GetWeaponsBuffable(WeaponConfigProperty propertyFromConfig, long playerId, long baseId, long lordId, bool isStarbase, EntityType shell, List<Buff> customBuffs)
    {
        // An unmapped property yields an empty buffable name, and GetBuffableName logs an error
        // for it.
        string buffableName = GetBuffableName(propertyFromConfig);
        float result;
        var weaponData = WeaponConfigInfo.GetWeaponConfig(shell);
        // If there is no config, or the config lacks the property, the base value is 1, which is
        // neutral for multiplication. For example, a missing damageFactor makes categoryFactor 1
        // unless buffs change it.
        if (weaponData != null && weaponData.ContainsProperty(propertyFromConfig))
            result = weaponData.GetFloatProperty(propertyFromConfig);
        else result = 1;
        PredicatesCollection predicates = GetWeaponBuffablePredicate(playerId, baseId, lordId, isStarbase, shell);
		// The buffable starts from the config value and is scoped by buff name, player and the
		// predicates built above.
		var buffable = new BuffableFloat(result, buffableName, playerId, predicates);
        // Any non-null list, even an empty one, switches the buffable to custom buffs through
        // SetUseOnlyCustomBuffs before the list is added. A null list leaves the default buff
        // lookup in place.
        if(customBuffs != null)
        {
            buffable.SetUseOnlyCustomBuffs(true);
            buffable.AddCustomBuffs(customBuffs);
        }
        // The value is captured before Destroy releases the temporary buffable. Every call to this
        // method creates and tears down its own buffable.
        var output = buffable.Value;
        buffable.Destroy();
        return output;
    }

    /// <summary>
    /// Получение конфигурации оружия и подсчет изменений с использованием скиллов.
    /// </summary>
    /// <param name="propertyFromConfig">Свойство которое необходимо получить</param>
    /// <param name="playerId">Id игрока</param>
    /// <param name="baseId">Id базы</param>
    /// <param name="lordId">Id лорда</param>
    /// <param name="isStarbase">Флаг является ли объект верфью</param>
    /// <param name="shell">Тип оружия</param>
    /// <returns>Значение измененного свойства</returns>
    private static int GetWeaponsBuffableInt(WeaponConfigProperty propertyFromConfig, long playerId, long baseId, long lordId, bool isStarbas, EntityType shell, List<Buff> customBuffs)
    {
        // Mathf.RoundToInt rounds halves to the even integer, so a buffed 2.5 becomes 2 and 3.5
        // becomes 4.
        return Mathf.RoundToInt(GetWeaponsBuffable(propertyFromConfig, playerId, baseId, lordId, isStarbas, shell, customBuffs));
    }

    /// <summary>
    /// Maps a config property to the buff name that the BuffableFloat looks up. Most names are the
    /// property in upper snake case.
    /// </summary>
    private static string GetBuffableName(WeaponConfigProperty propertyFromConfig)
    {
        switch (propertyFromConfig)
        {
            case WeaponConfigProperty.velocity:
                return "VELOCITY";
            case WeaponConfigProperty.powerMultiply:
                return "POWER_MULTIPLY";
            case WeaponConfigProperty.energy:
                return "ENERGY";
            case WeaponConfigProperty.cooldown:
                return "COOLDOWN";
            case WeaponConfigProperty.radius:
                return "RADIUS";
            case WeaponConfigProperty.healRadius:
                return "HEAL_RADIUS";
            case WeaponConfigProperty.healPoints:
                return "HEAL_POINTS";
            case WeaponConfigProperty.angularVelocity:
                return "ANGULAR_VELOCITY";
            case WeaponConfigProperty.scanDelay:
                return "SCAN_DELAY";
            case WeaponConfigProperty.scanRadius:
                return "SCAN_RADIUS";
            case WeaponConfigProperty.scanSector:
                return "SCAN_SECTOR";
            case WeaponConfigProperty.ttl:
                return "TTL";
            case WeaponConfigProperty.reflectAngle:
                return "REFLECT_ANGLE";
            case WeaponConfigProperty.damageMax:
                return "DAMAGE_MAX";
            case WeaponConfigProperty.damageMin:
                return "DAMAGE_MIN";
            case WeaponConfigProperty.lengthSQ:
                return "LENGTH_SQ";
            case WeaponConfigProperty.factor:
                return "FACTOR";
            case WeaponConfigProperty.explodeVelocity:
                return "EXPLODE_VELOCITY";
            case WeaponConfigProperty.explodeRadius:
                return "EXPLODE_RADIUS";
            case WeaponConfigProperty.extensionDelay:
                return "EXTENSION_DELAY";
            case WeaponConfigProperty.additionalDestroyChance:
                return "ADDITIONAL_DESTROY_CHANCE";
            case WeaponConfigProperty.explosionDelay:
                return "EXPLOSION_DELAY";
            case WeaponConfigProperty.maxDistance:
                return "MAX_DISTANCE";
            case WeaponConfigProperty.luckyTime:
                return "LUCKY_TIME";
            case WeaponConfigProperty.effectDurationTime:
                return "EFFECT_DURATION_TIME";
            case WeaponConfigProperty.throwDistance:
                return "THROW_DISTANCE";
            case WeaponConfigProperty.deployedRadius:
                return "DEPLOYED_RADIUS";
            case WeaponConfigProperty.damageFactor:
                return "DAMAGE_FACTOR";
            case WeaponConfigProperty.bulletFactor:
                return "BULLET_FACTOR";
            case WeaponConfigProperty.opened:
                return "OPENED";
            case WeaponConfigProperty.accuracy:
                return "ACCURACY";
            case WeaponConfigProperty.distance:
                return "DISTANCE";
            case WeaponConfigProperty.maxCount:
                return "MAX_COUNT";
            case WeaponConfigProperty.minCount:
                return "MIN_COUNT";
            case WeaponConfigProperty.healthFactor:
                return "HEALTH_FACTOR";
            case WeaponConfigProperty.shieldFactor:
                return "SHIELD_FACTOR";
            // This case breaks that pattern: asteroidDestructionPower maps to
            // "ASTEROID_DESTRUCTION" without the "_POWER" suffix.
            case WeaponConfigProperty.asteroidDestructionPower:
                return "ASTEROID_DESTRUCTION";
            default:
                // Any property not listed above falls through to here. The error is logged and an
                // empty name is returned instead of throwing.
                Debug.LogError("WeaponVisualizationConfig.GetBuffableName cant find buffable name for " +
                               propertyFromConfig.ToString());
                return string.Empty;
        }
    }


    private static string ReplaceWithColor(string source, string replacedSource, string replacedDest)
    {
        // The format puts the colour first: a value of "30" becomes "[E2E525]30[-]". The result
        // replaces every occurrence of the placeholder, and if the placeholder is absent the
        // source is returned unchanged.
        replacedDest = string.Format("[{1}]{0}[-]", replacedDest, paramColor);
        return source.Replace(replacedSource, replacedDest);
    }

    /// <summary>
    /// Applies an inline modifier written next to a placeholder inside square brackets. The text is
    /// split on '[' and ']', and the first segment that contains the param and holds "*" or "+"
    /// decides the result. For example, with "Delay [{DELAY} * 2] s" and initValue 1.5, the segment
    /// "{DELAY} * 2" becomes "{DELAY}*2", so the result is 1.5 * 2 = 3.
    /// </summary>
    private static float GetModifiedValue(float initValue, string source, string param)
    {
        float result = initValue;

        // A source without the param returns initValue unchanged.
        if (source.Contains(param))
        {
            char[] chars = { '[', ']' };
            // Split caps the output at 100 substrings, so the last one holds the rest of the text,
            // brackets included.
            string[] arrayToFind = source.Split(chars, 100);
            foreach (string item in arrayToFind)
            {
                if (item.Contains(param))
                {
                    // Spaces are removed first so that "* 2" and "*2" parse the same way.
                    string text = item.Replace(" ", String.Empty);
                    // "*" is checked before "+". A segment with neither sign is skipped, and the
                    // loop moves on to the next segment that contains the param.
                    if (text.Contains("*"))
                    {

                        int position = text.IndexOf("*") + 1;
                        string valueText = text.Substring(position);
                        // Everything after the sign must parse as an integer. A tail such as "0.5"
                        // or "2)" makes Convert.ToInt32 throw FormatException.
                        int value = Convert.ToInt32(valueText);
                        result = initValue * value;
                        break;
                    }
                    else if (text.Contains("+"))
                    {

                        int position = text.IndexOf("+") + 1;
                        string valueText = text.Substring(position);
                        int value = Convert.ToInt32(valueText);
                        result = initValue + value;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Replaces the first bracketed segment that contains the param, such as "[{DELAY} * 2]", with
    /// the bare param "{DELAY}", so ReplaceWithColor can then substitute it. It must run after
    /// GetModifiedValue, because it removes the modifier text that GetModifiedValue reads.
    /// </summary>
    private static string ClearStringFromValue(string source, string param)
    {
        if (source.Contains(param))
        {
            char[] chars = { '[', ']' };
            string[] arrayToFind = source.Split(chars, 100);
            foreach (string item in arrayToFind)
            {
                if (item.Contains(param))
                {
                    // If the param appears outside any brackets, the matched segment is the
                    // surrounding text. "[" + item + "]" is then not found, and the source stays
                    // unchanged.
                    source = source.Replace("["+item+"]", param);
                    break;
                }
            }
        }
        return source;
    }
    /// <summary>
    /// Получение описания оружия и подсчет изменений с использованием скиллов.
    /// </summary>
    /// <param name="shell">Тип оружия.</param>
    /// <param name="baseId">Id базы</param>
    /// <param name="lordOrStarbaseId">Id лорда или верфи</param>
    /// <param name="isStarbase">Флаг является ли объект верфью</param>
    /// <param name="playerId">Id игрока</param>
    /// <returns>Описание для оружия с измененными параметрами</returns>
    public static string GetWeaponDescription(EntityType shell, long baseId, long lordOrStarbaseId, bool isStarbase, long playerId, List<Buff> customBuffs)
    {
        var weaponData = WeaponConfigInfo.GetWeaponConfig(shell);
        string strShell = Entity.EntityTypeToName(shell);
        // The template key is "weapons_<entity name>_description". Placeholders that no branch
        // below handles stay in the returned text as they are.
        string description = AstroLordsLocalization.getFormat("weapons_{0}_description", Entity.EntityTypeToName(shell));
        // These factors are computed once for every shell and reused by the shell-specific
        // branches. damageFactor gives categoryFactor, bulletFactor is rounded to an int, and
        // factor gives localFactor.
        var categoryFactor = GetWeaponsBuffable(WeaponConfigProperty.damageFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
        var bulletFactor = GetWeaponsBuffableInt(WeaponConfigProperty.bulletFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
        var localFactor = GetWeaponsBuffable(WeaponConfigProperty.factor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
        var durationFactor = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
        float damageMultiplyer;
        // Above 1, only the excess is scaled by localFactor: a categoryFactor of 1.5 with
        // localFactor 0.4 gives 0.5 * 0.4 + 1 = 1.2. At or below 1, categoryFactor is used as it
        // is.
        if (categoryFactor > 1)
        {
            damageMultiplyer = (categoryFactor - 1) * localFactor + 1;
        }
        else
        {
            damageMultiplyer = categoryFactor;
        }
        // For these shells, {WEAPON_DAMAGE} becomes a min-max range scaled by categoryFactor. Each
        // bound is rounded once in GetWeaponsBuffableInt and again after scaling: a min of 10 with
        // factor 1.25 gives 12.5, which rounds to 12. Once filled here, the placeholder is gone,
        // so a later replacement for these shells has nothing to match.
        switch (shell)
        {
            case EntityType.Cri:
            case EntityType.MomentalLaser:
            case EntityType.MineField:
            case EntityType.WormLaser:
            case EntityType.Bomber:
            case EntityType.Fighter:
            case EntityType.MegaNuke:
            case EntityType.Nuke:
            case EntityType.Healer:
            case EntityType.HighDensityBeam:
            case EntityType.Maddog:
            case EntityType.Missile:
            case EntityType.HomingMissile:
            case EntityType.DeathRay:
            case EntityType.BlinkLaser:
            case EntityType.PenetrateWormShell:
            case EntityType.MachieneGunLaserShell:
            case EntityType.HealthLaser:
            case EntityType.Gush:
            case EntityType.Hell:
            case EntityType.Hedgehog:
            case EntityType.Dragon:
            case EntityType.Bazooka:
                int value1 = Mathf.RoundToInt(GetWeaponsBuffableInt(WeaponConfigProperty.damageMin, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor);
                int value2 = Mathf.RoundToInt(GetWeaponsBuffableInt(WeaponConfigProperty.damageMax, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor);
                description = ReplaceWithColor(description, "{WEAPON_DAMAGE}",  value1 + "-"+ value2);
                break;
        }

        // Cooldown is divided by 1000 before display, so 1500 becomes "1.5". The "#.##" format
        // shows at most two decimals, prints an empty string for zero and uses the current
        // culture's decimal separator.
        var cooldownSeconds = GetWeaponsBuffable(WeaponConfigProperty.cooldown, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs)/1000;
        description = ReplaceWithColor(description, "{COOLDOWN}", cooldownSeconds.ToString("#.##"));

        // Energy cost is shown rounded to a whole number.
        int energyCost = GetWeaponsBuffableInt(WeaponConfigProperty.energy, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
        description = ReplaceWithColor(description, "{ENERGY}", energyCost.ToString());


        // MomentalHealer isn't in the damage list above, so its {WEAPON_DAMAGE} is filled here
        // with heal points scaled by categoryFactor.
        if (shell == EntityType.MomentalHealer)
        {
            int value1 = Mathf.RoundToInt(GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor);

            description = ReplaceWithColor(description, "{WEAPON_DAMAGE}", value1.ToString());
        }
        // The wave count is floor(explodeRadius / (explosionDelay * explodeVelocity)). For
        // example, a radius of 300 with delay 500 and velocity 0.2 gives 300 / 100 = 3 waves.
        if (shell == EntityType.MegaNuke || shell == EntityType.Nuke)
        {
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.explodeRadius, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            var value2 = GetWeaponsBuffable(WeaponConfigProperty.explosionDelay, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * GetWeaponsBuffable(WeaponConfigProperty.explodeVelocity, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            // value1 is an int and value2 a float, so this is float division before the floor.
            var value3 = (long)Mathf.FloorToInt(value1 / value2);
            description = ReplaceWithColor(description, "{NUKE_WAVES_COUNT}", value3.ToString());
            description = ReplaceWithColor(description, "{NUKE_RADIUS}", value1.ToString());
        }
        // CenterNuke damage is not scaled by categoryFactor. Its radius is explosionDelay *
        // explodeVelocity * bulletFactor * localFactor * 2, and the wave count is fixed at 2.
        if (shell == EntityType.CenterNuke)
        {
            int value = Mathf.RoundToInt(GetWeaponsBuffableInt(WeaponConfigProperty.damageMin, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs));
            int value2 = Mathf.RoundToInt(GetWeaponsBuffableInt(WeaponConfigProperty.damageMax, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs));
            description = ReplaceWithColor(description, "{WEAPON_DAMAGE}",  value + "-"+ value2);
            var value1 = Mathf.RoundToInt(GetWeaponsBuffable(WeaponConfigProperty.explosionDelay, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * GetWeaponsBuffable(WeaponConfigProperty.explodeVelocity, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * bulletFactor * localFactor * 2f);
            var value3 = (long)2;
            description = ReplaceWithColor(description, "{NUKE_WAVES_COUNT}", value3.ToString());
            description = ReplaceWithColor(description, "{NUKE_RADIUS}", value1.ToString());
        }
        // MineField is also in the damage list, so here it fills only the mine placeholders. The
        // radius uses both categoryFactor and localFactor, while the counts use categoryFactor
        // alone.
        if (shell == EntityType.MineField)
        {
            int value1 = Mathf.RoundToInt(GetWeaponsBuffable(WeaponConfigProperty.deployedRadius, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor * localFactor);
            description = ReplaceWithColor(description, "{MINE_RADIUS}", value1.ToString());
            int value = Mathf.RoundToInt(GetWeaponsBuffableInt(WeaponConfigProperty.minCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor);
            int value2 = Mathf.RoundToInt(GetWeaponsBuffableInt(WeaponConfigProperty.maxCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor);
            description = ReplaceWithColor(description, "{MINE_COUNT}",  value +"-" + value2);
        }
        // Barrier shows its buffed heal points as {HP} without any factor.
        if (shell == EntityType.Barrier)
        {
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{HP}", value1.ToString());
        }

        // CrazyDroneShell fills {HP} the same way as Barrier.
        if (shell == EntityType.CrazyDroneShell)
        {
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{HP}", value1.ToString());
        }

        // The drone's HP comes from the drone shell. Its damage range comes from the WormLaser
        // config with -1 for base and lord ids, while its cooldown uses the caller's ids.
        if (shell == EntityType.WormLaserDroneShell)
        {
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{HP}", value1.ToString());
            int value = GetWeaponsBuffableInt(WeaponConfigProperty.damageMin, playerId, -1, -1, isStarbase, EntityType.WormLaser, customBuffs);
            int value2 = GetWeaponsBuffableInt(WeaponConfigProperty.damageMax, playerId, -1, -1, isStarbase, EntityType.WormLaser, customBuffs);
            description = ReplaceWithColor(description, "{WEAPON_DAMAGE}",  value + "-"+ value2);
            var value3 = GetWeaponsBuffable(WeaponConfigProperty.cooldown, playerId, baseId, lordOrStarbaseId, isStarbase, EntityType.WormLaser, customBuffs)/1000;
            // The delay pipeline runs in a fixed order. First the inline modifier is applied, then
            // the bracketed modifier is stripped to a bare {DELAY}, and finally the coloured value
            // is inserted.
            value3 = GetModifiedValue(value3, description, "{DELAY}");
            description = ClearStringFromValue(description, "{DELAY}");
            description = ReplaceWithColor(description, "{DELAY}", value3.ToString("#.##"));
        }

        // Picks the laser whose stats describe the drone: MomentalLaser for
        // MomentalLaserDroneShell, HealthLaser otherwise. Damage keeps the base id but passes -1
        // as the lord id.
        if (shell == EntityType.MomentalLaserDroneShell || shell == EntityType.HealthDamageLaserDroneShell)
        {
            EntityType selectedEntityType = (shell == EntityType.MomentalLaserDroneShell) ? EntityType.MomentalLaser : EntityType.HealthLaser;
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{HP}", value1.ToString());
            int value = GetWeaponsBuffableInt(WeaponConfigProperty.damageMin, playerId, baseId, -1, isStarbase, selectedEntityType, customBuffs);
            int value2 = GetWeaponsBuffableInt(WeaponConfigProperty.damageMax, playerId, baseId, -1, isStarbase, selectedEntityType, customBuffs);
            description = ReplaceWithColor(description, "{WEAPON_DAMAGE}",  value + "-"+ value2);
            // Cooldown in milliseconds becomes seconds before the inline {DELAY} modifier is
            // applied.
            var value3 = GetWeaponsBuffable(WeaponConfigProperty.cooldown, playerId, baseId, lordOrStarbaseId, isStarbase, selectedEntityType, customBuffs) / 1000.0f;
            value3 = GetModifiedValue(value3, description, "{DELAY}");
            description = ClearStringFromValue(description, "{DELAY}");
            description = ReplaceWithColor(description, "{DELAY}", value3.ToString("#.##"));
        }
        // The healed amount is the fixed 10, and the delay starts from 1 second before any
        // modifier. "[{DELAY}*3]" would display "3".
        if (shell == EntityType.HealingShieldDroneShell)
        {
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{HP}", value1.ToString());

            int defaultHealingPoints = 10;

            var itemFloat = 1f;
            description = ReplaceWithColor(description, "{HEALED_AMOUNT}", defaultHealingPoints.ToString());
            itemFloat = GetModifiedValue(itemFloat, description, "{DELAY}");
            description = ClearStringFromValue(description, "{DELAY}");
            description = ReplaceWithColor(description, "{DELAY}", itemFloat.ToString("#.##"));
        }
        // Same flow as the healing shield drone, but the fixed 10 goes into {WEAPON_DAMAGE}
        // instead of {HEALED_AMOUNT}.
        if (shell == EntityType.DamageShieldDroneShell)
        {
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{HP}", value1.ToString());

            int defaultHealingPoints = 10;

            var itemFloat = 1f;
            description = ReplaceWithColor(description, "{WEAPON_DAMAGE}",  defaultHealingPoints.ToString());
            itemFloat = GetModifiedValue(itemFloat, description, "{DELAY}");
            description = ClearStringFromValue(description, "{DELAY}");
            description = ReplaceWithColor(description, "{DELAY}", itemFloat.ToString("#.##"));
        }
        // The healed range is the MomentalLaser damage range, looked up with -1 for base and lord
        // ids. The delay comes from MomentalLaser's cooldown, looked up with the caller's ids.
        if (shell == EntityType.HealingDroneShell)
        {
            int value1 = GetWeaponsBuffableInt(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{HP}", value1.ToString());

            int value = GetWeaponsBuffableInt(WeaponConfigProperty.damageMin, playerId, -1, -1, isStarbase, EntityType.MomentalLaser, customBuffs);
            int value2 = GetWeaponsBuffableInt(WeaponConfigProperty.damageMax, playerId, -1, -1, isStarbase, EntityType.MomentalLaser, customBuffs);

            description = ReplaceWithColor(description, "{HEALED_AMOUNT}",  value + "-"+ value2);
            
            var delaySeconds = GetWeaponsBuffable(WeaponConfigProperty.cooldown, playerId, baseId, lordOrStarbaseId, isStarbase, EntityType.MomentalLaser, customBuffs)/1000;
            delaySeconds = GetModifiedValue(delaySeconds, description, "{DELAY}");
            description = ClearStringFromValue(description, "{DELAY}");
            description = ReplaceWithColor(description, "{DELAY}", delaySeconds.ToString("#.##"));
        }
        // Duration is effectDurationTime in seconds scaled by damageMultiplyer. The health and
        // shield factors appear as rounded percentages, so 0.25 is shown as "25%".
        if (shell == EntityType.UnlimitedEnergyShell || shell == EntityType.UnlimitedHealthShell || shell == EntityType.InvisibilityWeapon)
        {
            var duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) / 1000f * damageMultiplyer;

            var healthFactor = GetWeaponsBuffable(WeaponConfigProperty.healthFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            var shieldFactor = GetWeaponsBuffable(WeaponConfigProperty.shieldFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
            description = ReplaceWithColor(description, "{HEALTH_FACTOR}", Mathf.RoundToInt(healthFactor * 100).ToString() + "%");
            description = ReplaceWithColor(description, "{SHIELD_FACTOR}", Mathf.RoundToInt(shieldFactor * 100).ToString() + "%");
        }
        // HighDensityBeam is also in the damage list. Here it computes its own multiplier: a
        // localFactor of 0 counts as 1, and a categoryFactor at or below 1 becomes exactly 1
        // instead of being kept. A categoryFactor of 0.8 therefore gives 1.
        if (shell == EntityType.HighDensityBeam)
        {
			var factorToConvert = localFactor;
			if(factorToConvert == 0.0f)
			{
				factorToConvert = 1.0f;
			}
            float damageMultiply = categoryFactor;
            if (damageMultiply > 1)
            {
                damageMultiply = (damageMultiply - 1) * factorToConvert + 1;
            }
            else
            {
                damageMultiply = 1;
            }
            var duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * damageMultiply / 1000.0f;
            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
        }
        // The Disspell duration is scaled by categoryFactor directly, with no localFactor
        // blending.
        if (shell == EntityType.Disspell)
        {
            var duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor / 1000.0f;
            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
        }
        // Velocity is multiplied by 1000 to give {SPEED}, and {DISTANCE} is that speed times
        // powerMultiply * localFactor. For example, a velocity of 0.3 gives 300, and with
        // powerMultiply 2 and localFactor 1 the distance is 600.
        if (shell == EntityType.Move)
        {
            var speed = GetWeaponsBuffable(WeaponConfigProperty.velocity, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * 1000f;
            var duration = GetWeaponsBuffable(WeaponConfigProperty.powerMultiply, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * localFactor;
            description = ReplaceWithColor(description, "{DISTANCE}", (speed * duration).ToString("#.##"));
            description = ReplaceWithColor(description, "{SPEED}", Mathf.RoundToInt(speed).ToString());
        }
        if (shell == EntityType.MachieneGunLaserShell)
        {
            // The shot count is effectDurationTime / luckyTime, rounded, so 3000 / 250 gives 12
            // shots.
            long value = Mathf.RoundToInt(GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) /
                                                 GetWeaponsBuffable(WeaponConfigProperty.luckyTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs));
            description = ReplaceWithColor(description, "{SHOTS_COUNT}", value.ToString());
        }
        if (shell == EntityType.Gush)
        {
            // Gush shows its buffed maxCount as the number of divisions.
            int value = GetWeaponsBuffableInt(WeaponConfigProperty.maxCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{DIVISIONS_COUNT}", value.ToString());
        }
        if (shell == EntityType.Cri)
        {
            // The int count times the float categoryFactor gives a float. Default ToString can
            // therefore show a fraction: a maxCount of 3 with factor 1.5 prints "4.5".
            var destroyBuildingsCount = GetWeaponsBuffableInt(WeaponConfigProperty.maxCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor;
            description = ReplaceWithColor(description, "{CRI_DESTORYED_CONSTRUCTIONS_COUNT}", destroyBuildingsCount.ToString());
            int radius = GetWeaponsBuffableInt(WeaponConfigProperty.maxDistance, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
            description = ReplaceWithColor(description, "{CRI_DETONATE_RADIUS}", radius.ToString());

        }
        if (shell == EntityType.DeathRay)
        {
            // Beam length is radius scaled by damageMultiplyer, while the DeathRay duration is
            // left unscaled.
            long lenght = Mathf.RoundToInt(GetWeaponsBuffable(WeaponConfigProperty.radius, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * damageMultiplyer);
            description = ReplaceWithColor(description, "{LENGTH}", lenght.ToString());
            var duration = GetWeaponsBuffable (WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) / 1000.0f;
            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
        }
        if(shell== EntityType.ShipPortalShell)
        {
            // The ShipPortalShell duration scales luckyTime by both localFactor and
            // categoryFactor.
            var duration = GetWeaponsBuffable(WeaponConfigProperty.luckyTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * localFactor * categoryFactor / 1000f;
            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
        }
        if (shell == EntityType.DefenceField || shell == EntityType.IonMirrorShell)
        {
            var duration1 = GetWeaponsBuffable(WeaponConfigProperty.luckyTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs)/1000f;
            description = ReplaceWithColor(description, "{FLIGHT_DURATION}", duration1.ToString("#.##"));
            // Flight time is luckyTime alone, and the total duration adds effectDurationTime
            // scaled by categoryFactor. For example, 2000 + 3000 * 1.5 = 6500 ms, shown as "6.5".
            var duration2 = (GetWeaponsBuffable(WeaponConfigProperty.luckyTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) + GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor) / 1000f;

            description = ReplaceWithColor(description, "{DURATION}", duration2.ToString("#.##"));
        }
        if (shell == EntityType.Immobilizer)
        {
            // The Immobilizer duration uses the blended damageMultiplyer, not the raw
            // categoryFactor.
            var duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * damageMultiplyer / 1000f;
            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
        }
        if (shell == EntityType.BlackHole)
        {
            // BlackHole shows its duration scaled by damageMultiplyer, and its {COUNT} is the
            // rounded bulletFactor.
            var duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * damageMultiplyer / 1000f;
            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
            description = ReplaceWithColor(description, "{COUNT}", bulletFactor.ToString());
        }
        if (shell == EntityType.BlinkLaser)
        {
            // BlinkLaser is also in the damage list. Its duration multiplies in categoryFactor and
            // localFactor separately, without the blending used for damageMultiplyer.
            var duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs) * categoryFactor * localFactor / 1000f;
            description = ReplaceWithColor(description, "{DURATION}", duration.ToString("#.##"));
        }
        // The branches are independent ifs, so a shell matching several of them has every matching
        // replacement applied, in the order written.
        return description;
    }

    /// <summary>
    /// Получение параметра на основе переданой строки подгружаемого из параметров Unity.
    /// </summary>
    /// <param name="parameterKey">Ключ по которому идет поиск</param>
    /// <param name="colorString">Цвет в который нужно покрасить параметр</param>
    /// <param name="valueString">Значение для вывода на интерфейс</param>
    /// <returns>Описание параметра для вывода на интерфейс</returns>
    private static string GetLocalizedParameter(string parameterKey, string colorString, string valueString)
    {
        // Produces "label [colour]value[-]" followed by a newline. Unlike ReplaceWithColor, the
        // caller supplies the colour and the label comes from a localization key.
        return string.Format("{0} [{1}]{2}[-]\n", AstroLordsLocalization.getValue(parameterKey), colorString, valueString);
    }
}
