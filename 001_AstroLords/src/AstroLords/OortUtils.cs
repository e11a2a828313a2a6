/*
 * Helpers of the Oort cloud screens: keys of radar hexes, filters, outlines of cloud objects,
 * distances on the cloud sphere and the duration of a planned manoeuvre.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.UI;
using AstroLords.UI.Oort;
using UnityEngine;

namespace AstroLords
{
	public static class OortUtils
	{
		/// <summary>
		/// Points of the outline of a nebula or trade station area.
		/// </summary>
		private const int OutlinePointsCount = 16;

		/// <summary>
		/// The radius of the sphere on which the star map places the objects of the common cloud.
		/// </summary>
		public static float getNotNubesRadius {
			get {
				return 15f;
			}
		}

		public static string keyBySector (RadarSectorInfo sector)
		{
			return keyBySector (sector.x, sector.y);
		}

		public static string keyBySector (int column, int row)
		{
			return column + "_" + row;
		}

		/// <summary>
		/// Whether the filter shows the bases of a relationship.
		/// </summary>
		public static bool isFilterFlag (FilterOortBasesFlags filter, DiplomacyRelationship relationship)
		{
			if ((filter & FilterOortBasesFlags.All) != 0) {
				return true;
			}
			switch (relationship) {
			case DiplomacyRelationship.OWN:
				return (filter & FilterOortBasesFlags.Own) != 0;
			case DiplomacyRelationship.ENEMY:
			case DiplomacyRelationship.CONFLICT:
				return (filter & FilterOortBasesFlags.Enemy) != 0;
			case DiplomacyRelationship.UNION:
				return (filter & FilterOortBasesFlags.Ally) != 0;
			case DiplomacyRelationship.AI:
				return (filter & FilterOortBasesFlags.Ai) != 0;
			case DiplomacyRelationship.NEUTRAL:
				return (filter & FilterOortBasesFlags.Neutral) != 0;
			default:
				return true;
			}
		}

		/// <summary>
		/// The name of the panel of actions for an object of a sector: the object's type, or the
		/// relationship with the owner for a player's asteroid; empty for no object.
		/// </summary>
		public static string hexSubPopUpByItem (SectorEntity item)
		{
			if (item == null) {
				return string.Empty;
			}
			SectorWithBaseEntity withBase = item as SectorWithBaseEntity;
			if (withBase != null && withBase.baseInfo.relationship != null) {
				return withBase.baseInfo.relationship.relationship.ToString ();
			}
			return item.type.ToString ();
		}

		public static bool isAsteroid (OortEntityType type)
		{
			switch (type) {
			case OortEntityType.USER_ASTEROID:
			case OortEntityType.ENEMY_ASTEROID:
			case OortEntityType.ALLY_ASTEROID:
			case OortEntityType.NEUTRAL_ASTEROID:
			case OortEntityType.ALIEN_ASTEROID:
			case OortEntityType.EMPTY_ASTEROID:
				return true;
			default:
				return false;
			}
		}

		public static bool isNebula (this StarMapEntity type)
		{
			return type == StarMapEntity.BLUE_NEBULA || type == StarMapEntity.CYAN_NEBULA
				|| type == StarMapEntity.GREEN_NEBULA || type == StarMapEntity.VIOLETE_NEBULA;
		}

		/// <summary>
		/// Places a course arrow at the distance from the centre in the direction of the bearing
		/// (degrees, counter-clockwise from +x) and turns it that way; a faster course gives a
		/// longer arrow.
		/// </summary>
		public static void handleLocalPositionByBearing (Transform arrow, Vector3 center, float bearing, float speed, float distance)
		{
			float angle = bearing * Mathf.Deg2Rad;
			arrow.localPosition = center + new Vector3 (Mathf.Cos (angle), Mathf.Sin (angle), 0f) * distance;
			arrow.localEulerAngles = new Vector3 (0f, 0f, bearing);
			arrow.localScale = new Vector3 (Mathf.Max (1f, speed), 1f, 1f);
		}

		public static List<BaseLocationInfo> getNebulaPoints (NebulaInfo nebula, float cloudRadius)
		{
			return getAreaPoints (nebula, cloudRadius);
		}

		public static List<BaseLocationInfo> getTradeStationPoints (TradeStationInfo station, float cloudRadius)
		{
			return getAreaPoints (station, cloudRadius);
		}

		/// <summary>
		/// The outline of the object's area: points at its radius around its place on a cloud of
		/// the radius.
		/// </summary>
		private static List<BaseLocationInfo> getAreaPoints (DynamicSectorEntity entity, float cloudRadius)
		{
			var points = new List<BaseLocationInfo> ();
			if (entity == null || entity.location == null || cloudRadius <= 0f) {
				return points;
			}
			for (int i = 0; i < OutlinePointsCount; i++) {
				float latitude, longitude;
				GeometryUtils.getDestinationPoint (entity.location.latitude, entity.location.longitude, i * 360f / OutlinePointsCount,
					entity.radius, cloudRadius, out latitude, out longitude);
				points.Add (new BaseLocationInfo (longitude, latitude));
			}
			return points;
		}

		/// <summary>
		/// The angle in degrees between two places seen from the cloud's centre.
		/// </summary>
		public static float GetAngularDistance (IReadonlyOortLocationModel from, IReadonlyOortLocationModel to)
		{
			Vector3 a = GeometryUtils.getSphereLocation (from, 1f);
			Vector3 b = GeometryUtils.getSphereLocation (to, 1f);
			return (float)System.Math.Acos (Mathf.Clamp (Vector3.Dot (a, b), -1f, 1f)) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// How long a manoeuvre takes, in milliseconds: the speed changes by one unit each cloud
		/// update, and a turn needs the asteroid stopped first and takes one update itself.
		/// </summary>
		public static long getManeuverTime (IReadonlyManeurModel maneuver, OortCloudConfig config)
		{
			if (maneuver == null || config == null) {
				return 0L;
			}
			int startSpeed = Mathf.Max (0, maneuver.StartSpeed);
			int endSpeed = Mathf.Max (0, maneuver.EndSpeed);
			bool turning = maneuver.StartBearing >= 0 && maneuver.BearingShift != 0;
			int updates = turning ? startSpeed + 1 + endSpeed : Mathf.Abs (endSpeed - startSpeed);
			return (long)(updates * config.oortUpdateTimeInSeconds * 1000f);
		}
	}
}
