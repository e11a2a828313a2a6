/*
 * What one production or building step takes: the price, the work points, the workers and energy
 * it holds while it runs, and the sciences and buildings it requires:
 * {"price": {price}, "points": n, "workersConsumption": n, "energyConsumption": n,
 *  "scienceRequirements": [{"name", "level"}], "buildingRequirements": [{"buildingType": "<entity
 *  name>", "level"}]}.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace BaseLogic
{
    /// <summary>
    /// Parses one production or building step once, in its constructor. A missing "points",
    /// "workersConsumption" or "energyConsumption" becomes 0, and a missing "price" becomes an
    /// empty container. BuildingLevelConfig uses it for reaching a level and for salvage, and
    /// ConveyorSlotConfig for one unit.
    /// </summary>
    public class ProductConfig
    {
        public class ScienceRequirementsForProduct
        {
            public readonly string Name;
            public readonly int Level;

            public ScienceRequirementsForProduct(CommandData data)
            {
                // Both keys are read without a presence check, unlike the optional fields of
                // ProductConfig.
                Name = data.GetString("name");
                Level = data.GetInt("level");
            }
        }

        public class BuildingRequirementForProduct
        {
            public readonly EntityType BuildingType;
            public readonly int Level;

            public BuildingRequirementForProduct(CommandData data)
            {
                // The type name is converted with Entity.NameToEntityType, as the building types
                // themselves are in BuildingConfig.
                BuildingType = Entity.NameToEntityType(data.GetString("buildingType"));
                Level = data.GetInt("level");
            }
        }

        public readonly EntityContainer Price;
        public readonly long Points;
        public readonly int WorkersConsumption;
        public readonly int EnergyConsumption;
        /// <summary>
        /// These lists are built here, so they are never null and stay empty when their key is
        /// absent.
        /// </summary>
        public readonly List<ScienceRequirementsForProduct> ScienceRequirements = new List<ScienceRequirementsForProduct>();
        public readonly List<BuildingRequirementForProduct> BuildingRequirements = new List<BuildingRequirementForProduct>();

        public ProductConfig(CommandData data)
        {
            // Not null when absent, so callers can use Price directly.
            Price = data.ContainsKey("price")
                ? new EntityContainer(data.GetCommandData("price"))
                : new EntityContainer(new Dictionary<EntityType, int>());
            // Read as a long, unlike the int consumptions below.
            Points = data.ContainsKey("points") ? data.GetLong("points") : 0L;
            WorkersConsumption = data.ContainsKey("workersConsumption") ? data.GetInt("workersConsumption") : 0;
            EnergyConsumption = data.ContainsKey("energyConsumption") ? data.GetInt("energyConsumption") : 0;
            // Requirements are added in file order, and duplicate entries are kept as separate
            // items.
            foreach (CommandData requirement in ConfigDataReader.ReadObjects(data, "scienceRequirements"))
            {
                ScienceRequirements.Add(new ScienceRequirementsForProduct(requirement));
            }
            foreach (CommandData requirement in ConfigDataReader.ReadObjects(data, "buildingRequirements"))
            {
                BuildingRequirements.Add(new BuildingRequirementForProduct(requirement));
            }
        }
    }
}
