/*
 * A radar hex as the radar panels show it: its objects, the selected one, and whether it has
 * been inspected or explored. x and y place it in the radar's grid (column and row).
 */
using System.Collections.Generic;
using AstroLords.OortCloud;

namespace AstroLords.Domain.OortCloud
{
	public class RadarSectorInfo
	{
		public readonly int id;
		public readonly int index;
		public int x;
		public int y;
		public bool inspected;
		public bool inspecting;
		public bool explored;
		public bool isSelected;

		private readonly List<SectorEntity> _items = new List<SectorEntity> ();
		private SectorEntity _selectedItem;

		public RadarSectorInfo (int id, int index)
		{
			this.id = id;
			this.index = index;
		}

		public RadarSectorInfo (RadarModel.Hex hex) : this((int)hex.Id, hex.Index)
		{
			x = hex.X;
			y = hex.Y;
			inspected = hex.Inspected;
			explored = hex.GetExploredItem () != null;
			foreach (OortEntityModel item in hex.Items) {
				AddItem (SectorEntity.GetSectorEntityForOortEntityModel (item));
			}
		}

		public List<SectorEntity> items {
			get {
				return _items;
			}
		}

		/// <summary>
		/// The object chosen in the hex, at first the first one.
		/// </summary>
		public SectorEntity selectedItem {
			get {
				if (_selectedItem == null && _items.Count > 0) {
					return _items [0];
				}
				return _selectedItem;
			}
			set {
				_selectedItem = value;
			}
		}

		public void AddItem (SectorEntity item)
		{
			if (item != null) {
				_items.Add (item);
			}
		}

		public bool containsItem (OortEntityType type)
		{
			return _items.Exists (item => item.type == type);
		}

		public int countAsteroids {
			get {
				return _items.FindAll (item => OortUtils.isAsteroid (item.type)).Count;
			}
		}

		public int countActiveItems {
			get {
				return _items.FindAll (item => item.type != OortEntityType.NOTHING && item.type != OortEntityType.UNKNOWN).Count;
			}
		}
	}
}
