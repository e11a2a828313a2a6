/*
 * The ships: {"ships": [{"type": "<ShipType>", "artefactCapacity", "improveCapacity",
 * "officerCapacity", "premiumShipType": "<ShipType>", "premiumShipPrice": {price}}]}. A ship with a
 * premium type starts a ship tier: pilot skills name the tier by its default ship, and tiers are
 * counted in file order.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// Loads the ships config and makes itself the static Instance that PremiumShipInd reads, so a
    /// newer config replaces the older one for tier lookups. Ships gives lookup by default type,
    /// and _shipsInOrder keeps the file order that tier numbers depend on.
    /// </summary>
    public class ShipsConfig : BaseDataConfigInfo
    {
        public class ShipConfig
        {
            public readonly ShipType DefaultShipType;
            public readonly ShipType PremiumShipType;
            public readonly EntityContainer PremiumShipPrice;
            /// <summary>
            /// True only when the entry names a premium ship. PremiumShipType is filled even when
            /// this is false, so this flag is what separates real tiers from plain ships.
            /// </summary>
            public readonly bool HasPremiumShip;
            public readonly int artefactCapacity;
            public readonly int improveCapacity;
            public readonly int officerCapacity;

            public ShipConfig(CommandData data)
            {
                DefaultShipType = ConfigDataReader.ReadEnum(data, "type", default(ShipType));
                HasPremiumShip = data.ContainsKey("premiumShipType");
                // Without "premiumShipType" this falls back to the default type, so a plain ship's
                // PremiumShipType equals its own DefaultShipType.
                PremiumShipType = ConfigDataReader.ReadEnum(data, "premiumShipType", DefaultShipType);
                // A ship with no price gets an empty container rather than null.
                PremiumShipPrice = data.ContainsKey("premiumShipPrice")
                    ? new EntityContainer(data.GetCommandData("premiumShipPrice"))
                    : new EntityContainer(new Dictionary<EntityType, int>());
                // Missing capacities read as 0.
                artefactCapacity = data.ContainsKey("artefactCapacity") ? data.GetInt("artefactCapacity") : 0;
                improveCapacity = data.ContainsKey("improveCapacity") ? data.GetInt("improveCapacity") : 0;
                officerCapacity = data.ContainsKey("officerCapacity") ? data.GetInt("officerCapacity") : 0;
            }

            public static bool IsShipPremium(ShipType type)
            {
                return PremiumShipInd(type) != -1;
            }

            /// <summary>
            /// The tier (from 0) whose premium ship is the type, or -1.
            /// </summary>
            public static int PremiumShipInd(ShipType type)
            {
                // Before any ships config is loaded, no type is premium.
                if (Instance == null)
                {
                    return -1;
                }
                int tier = 0;
                foreach (ShipConfig ship in Instance._shipsInOrder)
                {
                    // Ships without a premium neither match nor advance the tier, and their
                    // PremiumShipType (equal to the default type) can never match. For example,
                    // ships A (premium P), B (none) and C (premium Q) give P tier 0 and Q tier 1.
                    if (!ship.HasPremiumShip)
                    {
                        continue;
                    }
                    if (ship.PremiumShipType == type)
                    {
                        return tier;
                    }
                    tier++;
                }
                return -1;
            }
        }

        public static ShipsConfig Instance { get; private set; }

        public readonly Dictionary<ShipType, ShipConfig> Ships = new Dictionary<ShipType, ShipConfig>();
        private readonly List<ShipConfig> _shipsInOrder = new List<ShipConfig>();

        public ShipsConfig(CommandData data) : base(data)
        {
            // Instance is set before the ships are read, which is the order ShipConfig lookups
            // rely on once loading ends.
            Instance = this;
            foreach (CommandData shipData in ConfigDataReader.ReadObjects(data, "ships"))
            {
                var ship = new ShipConfig(shipData);
                // A repeated default type overwrites the dictionary entry, but both entries stay
                // in _shipsInOrder and both count toward tiers.
                Ships[ship.DefaultShipType] = ship;
                _shipsInOrder.Add(ship);
            }
        }
    }
}
