/*
 * Starbase settings. Cannon and radar slots are listed by the starbase level that opens each
 * ("cannonAccessibleLevels", "radarAccessibleLevels"); "cannonSectors" gives the weapon sector
 * (a WeaponSector value) of each cannon slot; "radarRadiusByLevel" the radar radius at each level
 * from 0. Instant repairs cost the set deuterium per started minute left. Times are milliseconds.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Config
{
    /// <summary>
    /// Reads the starbase timings, prices and per-slot lists from config data. The slot lists are
    /// looked up by index, and the prices are derived from the time left.
    /// </summary>
    public class StarbaseConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Every construction replaces Instance, so the most recently parsed config is the one
        /// shared globally.
        /// </summary>
        public static StarbaseConfig Instance { get; private set; }

        public readonly long enablingTime;
        public readonly long disablingTime;
        public readonly long acceleratedDisablingTime;
        public readonly EntityContainer disablingAccelerationPrice;
        public readonly float RepairEquipmentPerformance;
        public readonly int cannonInstantRepairingPricePerMinute;
        public readonly int radarInstantRepairingPricePerMinute;

        private readonly List<int> _cannonAccessibleLevels;
        private readonly List<int> _radarAccessibleLevels;
        private readonly List<int> _cannonSectors;
        private readonly List<int> _radarRadiusByLevel;

        public StarbaseConfig(CommandData data) : base(data)
        {
            Instance = this;
            enablingTime = data.GetLong("enablingTime");
            disablingTime = data.GetLong("disablingTime");
            acceleratedDisablingTime = data.GetLong("acceleratedDisablingTime");
            disablingAccelerationPrice = new EntityContainer(data.GetCommandData("disablingAccelerationPrice"));
            RepairEquipmentPerformance = data.GetFloat("RepairEquipmentPerformance");
            cannonInstantRepairingPricePerMinute = data.GetInt("cannonInstantRepairingPricePerMinute");
            radarInstantRepairingPricePerMinute = data.GetInt("radarInstantRepairingPricePerMinute");
            _cannonAccessibleLevels = ConfigDataReader.ReadList<int>(data, "cannonAccessibleLevels");
            _radarAccessibleLevels = ConfigDataReader.ReadList<int>(data, "radarAccessibleLevels");
            _cannonSectors = ConfigDataReader.ReadList<int>(data, "cannonSectors");
            _radarRadiusByLevel = ConfigDataReader.ReadList<int>(data, "radarRadiusByLevel");
        }

        /// <summary>
        /// The slot counts are the lengths of the level lists. Each entry is the starbase level
        /// that opens that slot.
        /// </summary>
        public int CannonSlotsCount
        {
            get { return _cannonAccessibleLevels.Count; }
        }

        public int RadarSlotsCount
        {
            get { return _radarAccessibleLevels.Count; }
        }

        public int GetAccessibleLevel(int cannonIndex)
        {
            // Unlike the sector and radius lookups, these index the list directly, so the index
            // must lie between 0 and the slot count minus 1.
            return _cannonAccessibleLevels[cannonIndex];
        }

        public int GetAccessibleRadarLevel(int radarIndex)
        {
            return _radarAccessibleLevels[radarIndex];
        }

        public int GetSectorByIndex(int cannonIndex)
        {
            // An index out of range is clamped to the first or last sector. For example, with 4
            // sectors, index 7 reads entry 3 and index -2 reads entry 0.
            return _cannonSectors[Mathf.Clamp(cannonIndex, 0, _cannonSectors.Count - 1)];
        }

        /// <summary>
        /// The radius at the level; levels beyond the list keep the last radius.
        /// </summary>
        public int GetRadarRadius(int level)
        {
            if (_radarRadiusByLevel.Count == 0)
            {
                return 0;
            }
            // For example, with radii [100, 150, 200], level 5 gives 200 and level -1 gives 100.
            return _radarRadiusByLevel[Mathf.Clamp(level, 0, _radarRadiusByLevel.Count - 1)];
        }

        public int GetCannonInstantRepairingPrice(long timeLeft)
        {
            return PriceForTimeLeft(timeLeft, cannonInstantRepairingPricePerMinute);
        }

        public int GetRadarInstantRepairingPrice(long timeLeft)
        {
            return PriceForTimeLeft(timeLeft, radarInstantRepairingPricePerMinute);
        }

        private static int PriceForTimeLeft(long timeLeft, int pricePerMinute)
        {
            if (timeLeft <= 0)
            {
                return 0;
            }
            // Every started minute is charged. For example, 61000 ms rounds up to 2 minutes, so at
            // a price of 5 the cost is 10. A time left of zero or less costs nothing.
            return (int)Math.Ceiling(timeLeft / 60000.0) * pricePerMinute;
        }
    }
}
