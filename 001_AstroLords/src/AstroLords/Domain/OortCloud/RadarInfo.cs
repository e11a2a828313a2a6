/*
 * The radar of the base selected on the Oort screen, as its panel draws it: the hexes within
 * radarRange rings of the base. Selecting a hex marks it and the hex it replaces as changed,
 * so that the panel redraws only those.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
	public class RadarInfo
	{
		public readonly long baseId;
		public readonly int radarRange;

		private readonly List<RadarSectorInfo> _sectors = new List<RadarSectorInfo> ();
		private readonly List<RadarSectorInfo> _changedSectors = new List<RadarSectorInfo> ();

		public RadarInfo (RadarModel radar)
		{
			baseId = radar.BaseId;
			radarRange = radar.RadarRange;
			foreach (RadarModel.Hex hex in radar.Hexes) {
				_sectors.Add (new RadarSectorInfo (hex));
			}
		}

		public IEnumerable<RadarSectorInfo> sectors {
			get {
				return _sectors;
			}
		}

		public IEnumerable<RadarSectorInfo> getChangedSectors {
			get {
				return _changedSectors;
			}
		}

		public RadarSectorInfo selectedSector {
			get {
				return _sectors.Find (sector => sector.isSelected);
			}
		}

		public RadarSectorInfo getSectorByCoord (Vector2 coord)
		{
			int column = Mathf.RoundToInt (coord.x);
			int row = Mathf.RoundToInt (coord.y);
			return _sectors.Find (sector => sector.x == column && sector.y == row);
		}

		public RadarSectorInfo getSectorById (long id)
		{
			return _sectors.Find (sector => sector.id == id);
		}

		public void selectSector (RadarSectorInfo sector)
		{
			_changedSectors.Clear ();
			RadarSectorInfo previous = selectedSector;
			if (previous != null) {
				previous.isSelected = false;
				_changedSectors.Add (previous);
			}
			if (sector != null) {
				sector.isSelected = true;
				if (!_changedSectors.Contains (sector)) {
					_changedSectors.Add (sector);
				}
			}
		}
	}
}
