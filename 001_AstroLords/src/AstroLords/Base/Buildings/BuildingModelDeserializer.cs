/*
 * Builds a building model from a base's building data:
 * {"id", "buildingType" (entity type), "level", "position": {"hexes": [{"line", "linePosition"}]},
 *  "paused", "autoPaused" (switchable buildings), "conveyer" (a factory's production slots, see
 *  ConveyorModelDeserializer), and the starbase keys for a starbase}.
 * The slot that works on the building (from the main building's conveyer data) sets its process.
 * A starbase gives a StarbaseModel, a building whose level makes products a FactoryBuildingModel,
 * a switchable one a SwitchableBuildingModel, any other a BuildingModel.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Datatypes;
using AstroLords.Domain;
using Astrolords.Datatypes;
using BaseLogic;

namespace AstroLords.Base.Buildings
{
    static class BuildingModelDeserializer
    {
        public static BuildingModel Create(long baseId, int baseIndex, long playerId, CommandData data, ConveyorModel processConveyor, long servt)
        {
            long id = data.GetLong("id");
            EntityType type = (EntityType)data.GetInt("buildingType");
            int level = data.GetInt("level", 0);
            HexCoo[] positions = ReadPositions(data.GetCommandDataOrNull("position"));
            ProcessType processType = processConveyor == null ? ProcessType.NORMAL : processConveyor.ProcessType;

            if (StarbaseModel.IsStarbase(type))
            {
                return StarbaseModelDeserialier.Create(id, baseId, playerId, type, positions, level, processType, processConveyor, data);
            }

            BuildingConfig config = BuildingConfig.GetBuildingConfig(type);
            BuildingLevelConfig levelConfig = config == null || level <= 0 ? null : config.GetLevelConfig(level);
            if (levelConfig != null && levelConfig.ConveyorSlots.Count > 0)
            {
                List<ConveyorModel> conveyors = ConveyorModelDeserializer.GetFactoryConveyors(data.GetCommandDataOrNull("conveyer"),
                    id, baseId, baseIndex, playerId, type, level);
                return new FactoryBuildingModel(id, baseId, baseIndex, playerId, type, positions, level, processType, processConveyor, conveyors);
            }
            if (config != null && config.IsSwitchableBuilding)
            {
                return SwitchableBuildingModelDeserializer.Create(id, baseId, playerId, type, positions, level, processType, processConveyor,
                    data.GetBool("paused", false), data.GetBool("autoPaused", false));
            }
            return new BuildingModel(id, baseId, playerId, type, positions, level, processType, processConveyor);
        }

        public static HexCoo[] ReadPositions(CommandData position)
        {
            var hexes = new List<HexCoo>();
            if (position != null && position.ContainsKey("hexes"))
            {
                foreach (object item in position.GetArray("hexes"))
                {
                    CommandData hex = (CommandData)item;
                    hexes.Add(new HexCoo(hex.GetInt("line"), hex.GetInt("linePosition")));
                }
            }
            return hexes.ToArray();
        }
    }
}
