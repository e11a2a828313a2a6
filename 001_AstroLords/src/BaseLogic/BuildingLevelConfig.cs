/*
 * One level of a building type:
 * {"upgrade": ProductConfig (reaching this level), "salvage": ProductConfig, "salvagePayback":
 *  {price}, "energyConsumption": n, "workersConsumption": n, "canBeMoved": bool, "movingPrice":
 *  {price}, "branchesCount": n, "buffs": [BuffConfig data], "conveyorSlots": {"<entity name>":
 *  ConveyorSlotConfig}}.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace BaseLogic
{
    /// <summary>
    /// Reads one building level once, in the constructor, into readonly fields. BuildingConfig
    /// passes the level number, counting from 1 in the order of its "levels" list. A missing number
    /// becomes 0 and a missing flag false. A missing price becomes an empty container, but a
    /// missing "upgrade" or "salvage" stays null. BuildingConfig.UpgradeTo hands Upgrade to its
    /// callers, and GetSalvagePossible treats a null Salvage as no salvage. Buffs are kept as raw
    /// data, so every call to GetBuffConfigsCopy builds new BuffConfig objects from them.
    /// </summary>
    public class BuildingLevelConfig
    {
        public readonly int Level;
        public readonly ProductConfig Upgrade;
        public readonly ProductConfig Salvage;
        public readonly EntityContainer SalvagePayback;
        public readonly int EnergyConsumption;
        public readonly int WorkersConsumption;
        public readonly bool CanBeMoved;
        public readonly EntityContainer MovingPrice;
        public readonly int BranchesCount;
        public readonly Dictionary<EntityType, ConveyorSlotConfig> ConveyorSlots;
        private readonly List<CommandData> _buffsData;

        public BuildingLevelConfig(int level, CommandData data)
        {
            Level = level;
            Upgrade = data.ContainsKey("upgrade") ? new ProductConfig(data.GetCommandData("upgrade")) : null;
            Salvage = data.ContainsKey("salvage") ? new ProductConfig(data.GetCommandData("salvage")) : null;
            // ReadContainer never returns null, so BuildingConfig.GetSalvagePayback can call Clone
            // without checking.
            SalvagePayback = ReadContainer(data, "salvagePayback");
            EnergyConsumption = data.ContainsKey("energyConsumption") ? data.GetInt("energyConsumption") : 0;
            WorkersConsumption = data.ContainsKey("workersConsumption") ? data.GetInt("workersConsumption") : 0;
            CanBeMoved = data.ContainsKey("canBeMoved") && data.GetBool("canBeMoved");
            MovingPrice = ReadContainer(data, "movingPrice");
            BranchesCount = data.ContainsKey("branchesCount") ? data.GetInt("branchesCount") : 0;
            // Each key of "conveyorSlots" is turned into an EntityType by its name.
            // ConveyorSlotConfig then reads that entry's "product" without checking that it is
            // there.
            ConveyorSlots = ConfigDataReader.ReadEntityMap(data, "conveyorSlots",
                (map, name) => new ConveyorSlotConfig(Entity.NameToEntityType(name), map.GetCommandData(name)));
            // The raw objects are kept here rather than BuffConfig instances, so no caller can
            // change the level's buffs.
            _buffsData = ConfigDataReader.ReadObjects(data, "buffs");
        }

        private static EntityContainer ReadContainer(CommandData data, string key)
        {
            return data.ContainsKey(key)
                ? new EntityContainer(data.GetCommandData(key))
                : new EntityContainer(new Dictionary<EntityType, int>());
        }

        /// <summary>
        /// New buff configs of the level, which the caller may change freely.
        /// </summary>
        public List<BuffConfig> GetBuffConfigsCopy()
        {
            // Each call builds fresh BuffConfig objects in the stored order, so callers never
            // share instances with one another.
            var buffs = new List<BuffConfig>();
            foreach (CommandData buff in _buffsData)
            {
                buffs.Add(new BuffConfig(buff));
            }
            return buffs;
        }
    }
}
