/*
 * Travel time and lord upkeep of a mission, reckoned on the client. Lords and spies cross the
 * cloud at the initial asteroid speed (degrees per cloud update, OortCloudConfig) times the
 * source base's mission speed buff, so the time is the great-circle distance in degrees over
 * that speed, in cloud updates. A pirate raid always takes its configured time, and helpers
 * of an attack arrive together with it. An accelerated mission takes the time times the type's
 * acceleration multiplier; no mission takes less than the type's minimum arrival time.
 */
using System;
using AstroLords.Base;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Domain.Missions
{
	public static class MissionPriceCalculator
	{
		/// <param name="duration">Travel time in milliseconds.</param>
		/// <param name="microchipsConsumptionMultiplier">Whole seconds for which the lords on the mission eat microchips.</param>
		public static void GetMissionPrice (long sourceBaseId, IReadonlyOortLocationModel destination, MissionType type, MissionInfo assistedMission, bool accelerated, out long duration, out long microchipsConsumptionMultiplier)
		{
			MissionConfig config = MissionConfig.Instance;
			if (type == MissionType.PIRATE_RAID && config != null) {
				duration = config.pirateRaidMissionArrivalTimeInMinutes * 60000L;
			} else if (type == MissionType.ATTACK_ASSISTANCE && assistedMission != null) {
				duration = Math.Max (0L, assistedMission.nextUpdateDate - AppGlobalVariables.ServerTick);
			} else {
				duration = GetTravellingTime (sourceBaseId, destination);
			}

			if (accelerated && type != MissionType.ATTACK_ASSISTANCE && config != null) {
				float multiplier;
				if (config.missionTypeToArrivalTimeAccelerationMultiplier.TryGetValue (type, out multiplier)) {
					duration = (long)(duration * multiplier);
				}
			}
			if (config != null && type != MissionType.ATTACK_ASSISTANCE) {
				duration = Math.Max (duration, config.GetMinArrivalTime (type));
			}

			microchipsConsumptionMultiplier = (duration + 999L) / 1000L;
		}

		public static int CalcMicrochipsConsumptionInMission (LordInfo lord, long microchipsConsumptionMultiplier)
		{
			if (lord == null) {
				return 0;
			}
			return Mathf.CeilToInt (lord.ConsumptionPerSecond * microchipsConsumptionMultiplier);
		}

		private static long GetTravellingTime (long sourceBaseId, IReadonlyOortLocationModel destination)
		{
			IReadonlyBaseModel source = PlayerModel.CurrPlayer == null ? null : PlayerModel.CurrPlayer.GetBaseModel (sourceBaseId);
			OortCloudConfig cloud = OortCloudConfig.Instance;
			if (source == null || source.Location == null || destination == null || destination.IsEmpty || cloud == null) {
				return 0L;
			}
			float speed = cloud.initialAsteroidSpeed * source.MissionSpeed;
			if (speed <= 0f) {
				return 0L;
			}
			float distance = OortUtils.GetAngularDistance (source.Location, destination);
			return (long)(distance / speed * cloud.oortUpdateTimeInSeconds * 1000f);
		}
	}
}
