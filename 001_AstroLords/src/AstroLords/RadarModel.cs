/*
 * What a starbase's radar sees: its hexes (sectors) and the cloud objects in each. Server data
 * (RadarGetDynamicContent): {"radarRange", "hexes": [{"id", "index", "x", "y", "inspected",
 * "items": [{"type" (OortEntityType), "id", "name", "username", "baseId", "explored",
 * "location": {"lng", "lat"}}]}]}; x and y place the hex in the radar's grid around the base.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;

namespace AstroLords
{
	/// <summary>
	/// Built from one radar response; the hexes and their items are read only in the constructors.
	/// </summary>
	public class RadarModel
	{
		public class Hex
		{
			private readonly List<OortEntityModel> _items = new List<OortEntityModel> ();

			public Hex (CommandData data)
			{
				// A missing id or index becomes -1, so GetHexById(-1) or GetHexByInd(-1) returns
				// the first hex that lacks it.
				Id = data.GetLong ("id", -1);
				Index = data.GetInt ("index", -1);
				X = data.GetInt ("x", 0);
				Y = data.GetInt ("y", 0);
				Inspected = data.GetBool ("inspected", false);
				// CreateItem returns null for items of UNKNOWN or missing type, and those items
				// are skipped.
				foreach (CommandData itemData in data.GetArray ("items", new ArrayList ())) {
					OortEntityModel item = CreateItem (itemData);
					if (item != null) {
						_items.Add (item);
					}
				}
			}

			public long Id { get; private set; }

			public int Index { get; private set; }

			public int X { get; private set; }

			public int Y { get; private set; }

			public bool Inspected { get; private set; }

			public List<OortEntityModel> Items {
				get {
					return _items;
				}
			}

			public bool Contains (OortEntityModel item)
			{
				return _items.Contains (item);
			}

			/// <summary>
			/// What the pilots found in this hex; null while it is unexplored.
			/// </summary>
			public OortExploredEntity GetExploredItem ()
			{
				foreach (OortEntityModel item in _items) {
					// Returns the first item, in list order, that is an OortExploredEntity.
					OortExploredEntity explored = item as OortExploredEntity;
					if (explored != null) {
						return explored;
					}
				}
				return null;
			}

			private OortEntityModel CreateItem (CommandData itemData)
			{
				// A missing "type" reads as UNKNOWN.
				OortEntityType type = EnumUtils.parse<OortEntityType> (itemData.GetInt ("type", (int)OortEntityType.UNKNOWN));
				switch (type) {
				case OortEntityType.USER_ASTEROID:
				case OortEntityType.ENEMY_ASTEROID:
				case OortEntityType.ALLY_ASTEROID:
				case OortEntityType.NEUTRAL_ASTEROID:
				case OortEntityType.ALIEN_ASTEROID:
				case OortEntityType.EMPTY_ASTEROID:
					// For asteroids "id" is read as a string, while a hex's "id" is read as a
					// long.
					return new OortAsteroidModel (type, itemData.GetString ("username", string.Empty), itemData.GetLong ("baseId", -1), itemData.GetString ("id", string.Empty));
				case OortEntityType.UNDEFINED_OBJECT:
					// Undefined objects and explored entities receive their hex. Other items get
					// no hex here, and their hex is found by scanning with GetHexContainingItem.
					return new OortExplorableModel (this);
				case OortEntityType.UNKNOWN:
					return null;
				default:
					if (itemData.GetBool ("explored", false)) {
						return new OortExploredEntity (type, this);
					}
					// A missing "location" is passed to the deserializer as null.
					return new OortEntityModel (type, itemData.GetString ("name", string.Empty), OortLocationModelDeserializer.Create (itemData.GetCommandDataOrNull ("location")));
				}
			}
		}

		private readonly List<Hex> _hexes = new List<Hex> ();

		public RadarModel (long baseId, CommandData data)
		{
			BaseId = baseId;
			RadarRange = data.GetInt ("radarRange", 0);
			foreach (CommandData hexData in data.GetArray ("hexes", new ArrayList ())) {
				_hexes.Add (new Hex (hexData));
			}
		}

		public long BaseId { get; private set; }

		public int RadarRange { get; private set; }

		public IEnumerable<Hex> Hexes {
			get {
				return _hexes;
			}
		}

		public Hex GetHexById (long id)
		{
			return _hexes.Find (hex => hex.Id == id);
		}

		public Hex GetHexByInd (int index)
		{
			return _hexes.Find (hex => hex.Index == index);
		}

		public Hex GetHexContainingItem (OortEntityModel item)
		{
			// Scans every hex's item list in order and returns the first hex that holds the item,
			// or null.
			return _hexes.Find (hex => hex.Contains (item));
		}

		public bool Contains (OortEntityModel item)
		{
			return GetHexContainingItem (item) != null;
		}
	}
}
