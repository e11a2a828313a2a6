/*
 * Describes an exploration target: a hex id and location parsed from command data, plus a sector
 * label resolved against the current player's radar for the base passed in at construction.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.Missions
{
	public class ExplorationDestinationInfo : MissionDestinationInfo
	{
		public long id;
		[System.Obsolete]
		public int index;
		public BaseLocationInfo location;
		
		private long _baseId;

		/// <summary>
		/// _baseId is assigned only after base(data) has already run ApplyCommandData, so parsing
		/// cannot use it; GetSectorIndex reads it later.
		/// </summary>
		public ExplorationDestinationInfo (CommandData data, long baseId) : base(data) {
			_baseId = baseId;
		}
		
		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			id = data.GetInt("id");
			index = data.GetInt("index");
			location = new BaseLocationInfo(data.GetCommandData ("location"));
		}

		public string getLocalizeDestination {
			get {
				return AstroLordsLocalization.getValue("SECTOR") + " " + GetSectorIndexString ();
			}
		}
		
		public string getFormatedLocation {
			get {
				return location.getFormatedLocation;
			}
		}

		/// <summary>
		/// Returns -1 when there is no current player, the base is unknown, its radar cannot be
		/// shown or is null, or it has no hex with this id; otherwise the hex's Index.
		/// </summary>
		public int GetSectorIndex() {
			var sectorIndex = -1;
			if (Player.PlayerModel.CurrPlayer != null) {
				var baseModel = Player.PlayerModel.CurrPlayer.GetBaseModel (_baseId);
				if (baseModel != null && baseModel.Starbase.RadarCanBeShown) {
					var radar = baseModel.Starbase.RadarContents;
					if (radar != null) {
						var hex = radar.GetHexById(id);
						if (hex != null) {
							sectorIndex = hex.Index;
						}
					}
				}
			}
			return sectorIndex;
		}

		/// <summary>
		/// The -1 from GetSectorIndex becomes the localized HEX_OUT_OF_RADAR text, so
		/// getLocalizeDestination yields the localized SECTOR word followed by either the number or
		/// that text.
		/// </summary>
		public string GetSectorIndexString() {
			var sectorIndex = GetSectorIndex ();
			if (sectorIndex != -1) {
				return sectorIndex.ToString ();
			} else {
				return AstroLordsLocalization.getValue ("HEX_OUT_OF_RADAR");
			}
		}
	}
}
