/*
 * The cloud as the Oort scene knows it for the logged-in player: the asteroids received from
 * the server with their bases, and which radar hex and which object in it are selected. It
 * lives from login to logout.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.OortCloud
{
	public class OortModel2
	{
		public static OortModel2 Instance { get; private set; }

		private readonly Dictionary<string, DiplomacyBaseInfo> _bases = new Dictionary<string, DiplomacyBaseInfo> ();
		private readonly Dictionary<string, OortAsteroidModel> _asteroids = new Dictionary<string, OortAsteroidModel> ();
		private readonly Observable _selectedHexObservable = new Observable ();
		private readonly Observable _selectedItemInHexObservable = new Observable ();
		private long _selectedRadarBaseId = -1;

		private OortModel2 ()
		{
			SelectedHexInd = -1;
			SelectedItemInHexInd = -1;
		}

		public static void OnLogin ()
		{
			Instance = new OortModel2 ();
		}

		public static void OnLogout ()
		{
			Instance = null;
		}

		/// <summary>
		/// Asks again for the contents of every own base's radar.
		/// </summary>
		public static void UpdateObservedRadars ()
		{
			if (Instance == null || PlayerModel.CurrPlayer == null) {
				return;
			}
			foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases) {
				OortController2.SendUpdateRadarContents (baseModel.Id, null);
			}
		}

		/// <summary>
		/// The base of the asteroid: one received from the server, an own base, or one that
		/// diplomacy knows; null if none of them has it.
		/// </summary>
		public static DiplomacyBaseInfo GetBaseInfo (string userName, long baseId)
		{
			DiplomacyBaseInfo baseInfo;
			if (Instance != null && Instance._bases.TryGetValue (Key (userName, baseId), out baseInfo)) {
				return baseInfo;
			}
			if (PlayerModel.CurrPlayer != null && string.Equals (userName, PlayerModel.CurrPlayer.Name, StringComparison.OrdinalIgnoreCase)
				&& PlayerModel.CurrPlayer.ContainsBaseModel (baseId)) {
				return new DiplomacyOwnBaseInfo (baseId);
			}
			return DiplomacyService.instance == null ? null : DiplomacyService.instance.GetBase (userName, baseId);
		}

		private static string Key (string userName, long baseId)
		{
			return (userName ?? string.Empty).ToUpperInvariant () + "_" + baseId;
		}

		public OortAsteroidModel CreateOrUpdateBase (string userName, long baseId, string stringId, DiplomacyBaseInfo baseInfo)
		{
			string key = Key (userName, baseId);
			if (baseInfo != null) {
				_bases [key] = baseInfo;
			}
			OortAsteroidModel asteroid;
			if (!_asteroids.TryGetValue (key, out asteroid)) {
				asteroid = new OortAsteroidModel (OortAsteroidModel.GetAsteroidType (PlayerModel.GetPlayerAddIfNotExists (userName)), userName, baseId, stringId);
				_asteroids.Add (key, asteroid);
			}
			asteroid.NotifyObservers ();
			return asteroid;
		}

		public IEnumerable<OortAsteroidModel> Asteroids {
			get {
				return _asteroids.Values;
			}
		}

		#region Selection

		public int SelectedHexInd { get; private set; }

		public int SelectedItemInHexInd { get; private set; }

		public RadarModel.Hex SelectedHex {
			get {
				if (SelectedHexInd == -1 || PlayerModel.CurrPlayer == null) {
					return null;
				}
				IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel (_selectedRadarBaseId);
				if (baseModel == null || baseModel.Starbase == null || baseModel.Starbase.RadarContents == null) {
					return null;
				}
				return baseModel.Starbase.RadarContents.GetHexByInd (SelectedHexInd);
			}
		}

		public OortEntityModel SelectedItemInHex {
			get {
				RadarModel.Hex hex = SelectedHex;
				if (hex == null || SelectedItemInHexInd < 0 || SelectedItemInHexInd >= hex.Items.Count) {
					return null;
				}
				return hex.Items [SelectedItemInHexInd];
			}
		}

		/// <summary>
		/// Selects the hex of the base's radar, and the first object in it; -1 selects none.
		/// </summary>
		public void SelectHex (long radarBaseId, int hexInd)
		{
			_selectedRadarBaseId = radarBaseId;
			SelectedHexInd = hexInd;
			SelectedItemInHexInd = hexInd == -1 ? -1 : 0;
			_selectedHexObservable.NotifyObservers ();
			_selectedItemInHexObservable.NotifyObservers ();
		}

		public void SelectItemInHex (int itemInd)
		{
			SelectedItemInHexInd = itemInd;
			_selectedItemInHexObservable.NotifyObservers ();
		}

		public void AddSelectedHexObserver (IObserver observer)
		{
			_selectedHexObservable.AddObserver (observer);
		}

		public void RemoveSelectedHexObserver (IObserver observer)
		{
			_selectedHexObservable.RemoveObserver (observer);
		}

		public void AddSelectedItemInHexObserver (IObserver observer)
		{
			_selectedItemInHexObservable.AddObserver (observer);
		}

		public void RemoveSelectedItemInHexObserver (IObserver observer)
		{
			_selectedItemInHexObservable.RemoveObserver (observer);
		}

		#endregion
	}
}
