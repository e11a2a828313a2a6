/*
 * Keeps the radars of the Oort scene current: asks the server for a base's radar contents
 * (RadarGetDynamicContent), stores them on the base's starbase, asks again every cloud update
 * period while the scene is shown, and when the server says the cloud has changed
 * (OortNotificationChangeCloud). Init and Destroy follow login and logout.
 */
using System;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.OortCloud
{
	public static class OortController2
	{
		private static bool _inited;
		private static float _nextRadarsUpdateTime;

		public static void Init ()
		{
			if (_inited) {
				return;
			}
			_inited = true;
			_nextRadarsUpdateTime = 0f;
			CommandProcessor.Instance.RegisterHandler (ServerCommand.OortNotificationChangeCloud, new CommandHandler<BasicCommandResult> (OnCloudChanged));
		}

		public static void Destroy ()
		{
			if (!_inited) {
				return;
			}
			_inited = false;
			CommandProcessor.Instance.UnregisterHandler (ServerCommand.OortNotificationChangeCloud);
		}

		public static void Update ()
		{
			if (!_inited || OortView2.Instance == null || OortCloudConfig.Instance == null) {
				return;
			}
			float period = OortCloudConfig.Instance.oortUpdateTimeInSeconds;
			if (period <= 0f || Time.realtimeSinceStartup < _nextRadarsUpdateTime) {
				return;
			}
			_nextRadarsUpdateTime = Time.realtimeSinceStartup + period;
			OortModel2.UpdateObservedRadars ();
		}

		/// <summary>
		/// onUpdated is called once the answer has come, whether or not it brought the radar.
		/// </summary>
		public static void SendUpdateRadarContents (long baseId, Action onUpdated)
		{
			CommandData request = new CommandData (ServerCommand.RadarGetDynamicContent);
			request.SetLong ("baseId", baseId);
			NetworkCommandsProcessor.SendToServer (request, (responseData, requestData) => {
				if (NetworkCommandsProcessor.GetSuccess (responseData)) {
					ApplyRadarContents (baseId, responseData.GetCommandDataOrNull ("data") ?? responseData);
				}
				if (onUpdated != null) {
					onUpdated ();
				}
			});
		}

		private static void ApplyRadarContents (long baseId, CommandData radarData)
		{
			if (PlayerModel.CurrPlayer == null) {
				return;
			}
			IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel (baseId);
			StarbaseModel starbase = baseModel == null ? null : baseModel.Starbase as StarbaseModel;
			if (starbase == null) {
				return;
			}
			starbase.SetRadar (radarData, new RadarModel (baseId, radarData));
		}

		private static void OnCloudChanged (BasicCommandResult result)
		{
			OortModel2.UpdateObservedRadars ();
		}
	}
}
