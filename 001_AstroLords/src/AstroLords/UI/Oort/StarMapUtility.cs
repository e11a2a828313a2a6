/*
 * How the star map shows the cloud: which prefab (StarMapEntity) stands for an object, base or
 * starbase, the keys of its objects, and the set-up of nebula and trade station prefabs.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.OortCloud;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	public static class StarMapUtility
	{
		/// <summary>
		/// Number of starbase levels; StarMapEntityByStarbase and GetWeaponsCountByStarbase both
		/// clamp to 1 through this.
		/// </summary>
		private const int StarbaseLevelsCount = 6;

		#region Keys

		public static string keyByBase (this DiplomacyBaseInfo baseInfo)
		{
			// A base with no relationship gets an empty user name, so its key is just "_" followed
			// by the id.
			return baseInfo.keyByBase (baseInfo.relationship == null ? string.Empty : baseInfo.relationship.userName);
		}

		public static string keyByBase (this DiplomacyBaseInfo baseInfo, string userName)
		{
			// Upper-casing makes keys match whatever case the name comes in: user "abc" with base
			// 42 gives "ABC_42"; a null name counts as empty.
			return (userName ?? string.Empty).ToUpperInvariant () + "_" + baseInfo.id;
		}

		public static string keyBySectorEntity (this SectorEntity entity)
		{
			// The enum is written by its name, so a NEBULA entity with id 7 gives "NEBULA_7".
			return entity.type + "_" + entity.id;
		}

		#endregion

		#region Prefab kinds

		public static bool isTypeInCategory (this OortEntityType type, OortEntityCategory category)
		{
			// The three branches split all types: asteroids go to BASE, nebulas and trade stations
			// to GLOBAL, and any other category takes everything else.
			switch (category) {
			case OortEntityCategory.BASE:
				return OortUtils.isAsteroid (type);
			case OortEntityCategory.GLOBAL:
				return type == OortEntityType.NEBULA || type == OortEntityType.TRADE_STATION;
			default:
				return !OortUtils.isAsteroid (type) && type != OortEntityType.NEBULA && type != OortEntityType.TRADE_STATION;
			}
		}

		public static StarMapEntity starMapEntityByEntity (this OortEntityType type)
		{
			switch (type) {
			case OortEntityType.UNDEFINED_OBJECT:
				return StarMapEntity.UNDEFINED_OBJECT;
			case OortEntityType.EMPTY_ASTEROID:
				return StarMapEntity.EMPTY_ASTEROID;
			case OortEntityType.ALIEN_ASTEROID:
				return StarMapEntity.ALIEN_ASTEROID;
			// All four asteroid kinds of players share one prefab; their relationship is not told
			// apart here.
			case OortEntityType.USER_ASTEROID:
			case OortEntityType.ENEMY_ASTEROID:
			case OortEntityType.ALLY_ASTEROID:
			case OortEntityType.NEUTRAL_ASTEROID:
				return StarMapEntity.USER_ASTEROID;
			case OortEntityType.NEBULA:
				return StarMapEntity.BLUE_NEBULA;
			case OortEntityType.TRADE_STATION:
				return StarMapEntity.TRADE_STATION;
			case OortEntityType.ASTEROID_FRAGMENTS:
				return StarMapEntity.ASTEROID_FRAGMENTS;
			case OortEntityType.SHIP_FRAGMENTS:
				return StarMapEntity.SHIP_FRAGMENTS;
			case OortEntityType.SPECIAL_FRAGMENTS:
				return StarMapEntity.OBELISK;
			case OortEntityType.TRITIUM_BOSS:
				return StarMapEntity.TRITIUM_BOSS;
			case OortEntityType.MISSION:
				return StarMapEntity.MISSION;
			case OortEntityType.STARBASE:
				// The type alone gives the level 1 prefab; the other levels come only from
				// StarMapEntityByStarbase.
				return StarMapEntity.STARBASE_1;
			default:
				return StarMapEntity.UNKNOWN;
			}
		}

		public static StarMapEntity starMapEntityByRelationship (this DiplomacyRelationship relationship)
		{
			switch (relationship) {
			case DiplomacyRelationship.AI:
				return StarMapEntity.ALIEN_ASTEROID;
			case DiplomacyRelationship.TRADE_STATION:
				return StarMapEntity.TRADE_STATION;
			case DiplomacyRelationship.EMPTY:
				return StarMapEntity.EMPTY_ASTEROID;
			// Any relationship other than AI, trade station or empty shows as a user asteroid.
			default:
				return StarMapEntity.USER_ASTEROID;
			}
		}

		/// <summary>
		/// The asteroid prefab of the base type: the one the prefabs claim (map), else the one
		/// named after the type.
		/// </summary>
		public static StarMapEntity starMapEntityByBaseType (this BasesConfig.BaseType type, Dictionary<BasesConfig.BaseType, StarMapEntity> map)
		{
			StarMapEntity entity;
			// A prefab that claims this base type in map wins over the fixed table below; a null
			// map goes straight to the table.
			if (map != null && map.TryGetValue (type, out entity)) {
				return entity;
			}
			switch (type) {
			case BasesConfig.BaseType.MAIN_DEFAULT:
				return StarMapEntity.MAIN_ASTEROID_DEFAULT;
			case BasesConfig.BaseType.MAIN_PREMIUM_1:
				return StarMapEntity.MAIN_ASTEROID_PREMIUM_1;
			case BasesConfig.BaseType.MAIN_PREMIUM_2:
				return StarMapEntity.MAIN_ASTEROID_PREMIUM_2;
			case BasesConfig.BaseType.MAIN_PREMIUM_3:
				return StarMapEntity.MAIN_ASTEROID_PREMIUM_3;
			case BasesConfig.BaseType.SECONDARY_1:
			case BasesConfig.BaseType.SECONDARY_2:
			case BasesConfig.BaseType.SECONDARY_3:
				return StarMapEntity.SECONDARY_ASTEROID_DEFAULT;
			case BasesConfig.BaseType.SECONDARY_PREMIUM_1:
				return StarMapEntity.SECONDARY_ASTEROID_PREMIUM_1;
			case BasesConfig.BaseType.SECONDARY_PREMIUM_2:
				return StarMapEntity.SECONDARY_ASTEROID_PREMIUM_2;
			case BasesConfig.BaseType.SECONDARY_PREMIUM_3:
				return StarMapEntity.SECONDARY_ASTEROID_PREMIUM_3;
			case BasesConfig.BaseType.ALIEN:
				return StarMapEntity.ALIEN_ASTEROID;
			case BasesConfig.BaseType.EMPTY:
				return StarMapEntity.EMPTY_ASTEROID;
			default:
				return StarMapEntity.USER_ASTEROID;
			}
		}

		/// <summary>
		/// The starbase prefab of the level (1 to 6).
		/// </summary>
		public static StarMapEntity StarMapEntityByStarbase (int level, bool isAlien)
		{
			// Out-of-range levels are clamped, so level 0 shows as level 1 and level 9 as level 6.
			level = Mathf.Clamp (level, 1, StarbaseLevelsCount);
			// Counts on the six levels following each other in the enum from STARBASE_1 or
			// STARBASE_1_ALIEN: level 3, not alien, gives STARBASE_1 + 2.
			return (StarMapEntity)((isAlien ? (int)StarMapEntity.STARBASE_1_ALIEN : (int)StarMapEntity.STARBASE_1) + level - 1);
		}

		public static StarMapEntity starMapEntityByStarbase (this StarBaseInfo starBase, bool isAlien)
		{
			// A missing starbase gives UNKNOWN rather than a level 1 prefab.
			return starBase == null ? StarMapEntity.UNKNOWN : StarMapEntityByStarbase (starBase.Level, isAlien);
		}

		/// <summary>
		/// The number of cannon places of a starbase prefab: its level.
		/// </summary>
		public static int GetWeaponsCountByStarbase (StarMapEntity type)
		{
			// Any value at or after STARBASE_1_ALIEN is counted from the alien range, anything
			// else from STARBASE_1; values outside both ranges clamp to 1 or 6. Example:
			// STARBASE_1_ALIEN + 3 gives 4.
			int first = type >= StarMapEntity.STARBASE_1_ALIEN ? (int)StarMapEntity.STARBASE_1_ALIEN : (int)StarMapEntity.STARBASE_1;
			return Mathf.Clamp ((int)type - first + 1, 1, StarbaseLevelsCount);
		}

		public static StarMapEntity starMapEntityBySectorEntity (SectorEntity entity, Dictionary<BasesConfig.BaseType, StarMapEntity> map)
		{
			if (entity == null) {
				return StarMapEntity.UNKNOWN;
			}
			// Order matters: a dynamic entity's own prefab kind wins, then the kind of the base it
			// holds (through map), and only then its entity type.
			DynamicSectorEntity dynamicEntity = entity as DynamicSectorEntity;
			if (dynamicEntity != null) {
				return dynamicEntity.starMapType;
			}
			if (entity.DiplomacyBase != null) {
				return entity.DiplomacyBase.Type.starMapEntityByBaseType (map);
			}
			return entity.type.starMapEntityByEntity ();
		}

		public static StarMapEntity starMapEntityByStarbaseSectorEntity (SectorEntity entity)
		{
			if (entity == null || entity.DiplomacyBase == null) {
				return StarMapEntity.UNKNOWN;
			}
			// An ALIEN_ASTEROID entity gets the alien starbase range; a base without a starbase
			// gives UNKNOWN.
			return entity.DiplomacyBase.starBase.starMapEntityByStarbase (entity.type == OortEntityType.ALIEN_ASTEROID);
		}

		public static HashSet<int> getStarbaseDamagedCannonsBySectorEntity (SectorEntity entity)
		{
			// A missing base or starbase gives an empty set, which handleStarBaseWeapons reads as
			// every cannon whole.
			if (entity == null || entity.DiplomacyBase == null || entity.DiplomacyBase.starBase == null) {
				return new HashSet<int> ();
			}
			return entity.DiplomacyBase.starBase.getStarbaseDamagedCannons ();
		}

		#endregion

		#region Prefab set-up

		/// <summary>
		/// Hides the broken cannons of a starbase prefab.
		/// </summary>
		public static Transform handleStarBaseWeapons (Transform starbase, StarMapEntity type, HashSet<int> damagedCannons)
		{
			if (starbase == null) {
				return null;
			}
			// Inactive children are included, so a cannon hidden by an earlier call is found again
			// and shown once it is no longer listed as damaged.
			StarbaseWeaponView[] weapons = starbase.GetComponentsInChildren<StarbaseWeaponView> (true);
			for (int i = 0; i < weapons.Length; i++) {
				// Cannon i is the i-th StarbaseWeaponView in hierarchy order; a null set shows
				// them all.
				weapons [i].gameObject.SetActive (damagedCannons == null || !damagedCannons.Contains (i));
			}
			return starbase;
		}

		public static void setBillboards (Transform prefab)
		{
			foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer> ()) {
				// Only renderers without a Billboard get one, so calling this again adds no
				// duplicates; inactive children are not searched.
				if (renderer.GetComponent<Billboard> () == null) {
					renderer.gameObject.AddComponent<Billboard> ();
				}
			}
		}

		public static void setMaxParticleSize (Transform prefab, float maxSize)
		{
			foreach (ParticleSystem particles in prefab.GetComponentsInChildren<ParticleSystem> ()) {
				// Only lowers the start size: 5 with maxSize 2 becomes 2, while 1 stays 1.
				particles.startSize = Mathf.Min (particles.startSize, maxSize);
			}
		}

		/// <summary>
		/// Sizes the nebula prefab to the nebula's area on the map sphere.
		/// </summary>
		public static void handleNebula (StarMapResource resource, NebulaInfo nebula, OortCloudConfig config)
		{
			// The scale is the nebula's diameter taken from cloud units into map units: map radius
			// 100, nebula radius 25 and cloud radius 1000 give 2*100*25/1000 = 5.
			resource.prefab.localScale = Vector3.one * AreaSize (resource.radius, nebula.radius, config);
			resource.locationInfo = nebula.location;
		}

		/// <summary>
		/// Gives the trade station prefab its station and returns the station as a base.
		/// </summary>
		public static DiplomacyBaseInfo handleTradeStation (StarMapResource resource, TradeStationInfo station, OortCloudConfig config)
		{
			resource.locationInfo = station.location;
			TradeStationBehaviour behaviour = resource.prefab.GetComponent<TradeStationBehaviour> ();
			// Without a TradeStationBehaviour the station is turned into a base directly;
			// otherwise the behaviour gets the station and its baseInfo is returned.
			if (behaviour == null) {
				return station.ToBaseInfo ();
			}
			behaviour.tradeStation = station;
			return behaviour.baseInfo;
		}

		private static float AreaSize (float mapRadius, float areaRadius, OortCloudConfig config)
		{
			// No config or a non-positive cloud radius gives scale 1 instead of dividing by zero.
			if (config == null || config.oortCloudRadius <= 0f) {
				return 1f;
			}
			return 2f * mapRadius * areaRadius / config.oortCloudRadius;
		}

		#endregion
	}
}
