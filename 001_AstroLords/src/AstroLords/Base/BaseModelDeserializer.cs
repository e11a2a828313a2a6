/*
 * Turns server CommandData into BaseModel2 instances for three kinds of base: a player's own base
 * with its buildings, conveyor lines, resources and spoilage figures; a diplomacy view with no
 * buildings; and an alien base whose only building is a starbase. Create walks the buildings array
 * twice. The first pass finds the conveyer building, whose conveyer data assigns other buildings a
 * slot on the loading or unloading line. The second pass builds each BuildingModel and fills those
 * lines through AddOnPos. GetMovementAndLocation is shared by Create and by the
 * UpdateMovementAndLocation extension, which refreshes an existing base's position in place.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using Assets.Scripts.Clean.Configuration;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using AstroLords.Domain.Missions.Result;
using Astrolords.Datatypes;

namespace AstroLords.Base
{
    static class BaseModelDeserializer
    {
        /// <summary>
        /// Requires "name", "type" and "buildings" keys. servt becomes the base's inspection time
        /// and is handed to every building deserializer.
        /// </summary>
        public static BaseModel2 Create(CommandData data, long playerId, long servt)
        {
            // Payloads may carry the id under either "id" or "baseId". A missing "expireAt"
            // becomes long.MaxValue, the largest possible expiry time.
            int id = data.ContainsKey("id") ? data.GetInt("id") : data.GetInt("baseId");
            int index = data.ContainsKey("index") ? data.GetInt("index") : 0;
            var name = data.GetString("name");
            var type = (BaseType)data.GetInt("type");
            var expireAt = data.ContainsKey("expireAt") ? data.GetLong("expireAt") : long.MaxValue;

            var buildings = new Dictionary<long, BuildingModel>();
            var buildingsData = data.GetArray("buildings");

            CommandData conveyerData = null;
            // Only the first building whose type is CONVEYERS_BUILDING is used. Its conveyer data
            // and id are read below without a null check, so the buildings array has to contain
            // one.
            foreach (CommandData buildingData in buildingsData)
            {
                if (buildingData.GetInt("buildingType") == (int)EntityType.CONVEYERS_BUILDING)
                {
                    conveyerData = buildingData;
                    break;
                }
            }
            CommandData conveyorModels = conveyerData.GetCommandData("conveyer");
            long conveyerBuildingId = conveyerData.GetInt("id");

            List<long> loadingLineBuildings = new List<long>();
            List<long> unloadingLineBuildings = new List<long>();

            // Second pass: the conveyor lookup uses the conveyer data found above to decide
            // whether a building sits on the loading or unloading line, and at which position.
            foreach (CommandData buildingData in buildingsData)
            {
                var currBuildingId = buildingData.GetLong("id");
                var currBuildingLevel = buildingData.GetInt("level");
                var currBuildingType = (EntityType)buildingData.GetInt("buildingType");

                bool isLoading;
                int position;
                var conveyorModel = ConveyorModelDeserializer
                    .GetBuildingConveyorFromMainBuildingConveyors(
                    conveyorModels,
                    currBuildingId, id, index, playerId,
                    currBuildingType, currBuildingLevel,
                    out isLoading, out position);

                // A null conveyor model means the building is on neither line. The slot is
                // recorded before the building is parsed, so a building that fails to parse below
                // still keeps its place in the line.
                if (conveyorModel != null)
                {
                    if (isLoading)
                    {
                        AddOnPos(loadingLineBuildings, position, currBuildingId);
                    }
                    else
                    {
                        AddOnPos(unloadingLineBuildings, position, currBuildingId);
                    }
                }

                // Buildings that parse to null are logged and left out. Dictionary.Add throws if
                // two parsed buildings share an Id.
                var building = BuildingModelDeserializer.Create(id, index, playerId, buildingData, conveyorModel, servt);

                if (building == null)
                {
                    Debug.Log("Building cant be parsed");
                    continue;
                }
                buildings.Add(building.Id, building);
            }

            MovementModel movement;
            OortLocationModel location;
            GetMovementAndLocation(data, out location, out movement);

            // With no "accessLevelId" key the base is treated as fully controlled.
            ObtainedAccessLevel level = ObtainedAccessLevel.FULL_CONTROLL;
            if (data.ContainsKey("accessLevelId"))
            {
                level = (ObtainedAccessLevel)data.GetInt("accessLevelId");
            }
            // The line lists hold building ids by position, with -1 marking gaps that AddOnPos
            // padded.
            var constructionLine = new ConstructionLine(loadingLineBuildings, unloadingLineBuildings, id, conveyerBuildingId, playerId);
            // robbedResources stays null when the payload has no "robbed" section. resources
            // always gets a container, which is empty if "resources" is missing.
            EntityContainer robbedResources = null;
            if (data.ContainsKey("robbed"))
            {
                robbedResources = new EntityContainer(data.GetCommandData("robbed"));
            }
            EntityContainer resources;
            if (data.ContainsKey("resources"))
                resources = new EntityContainer(data.GetCommandData("resources"));
            else 
                resources = new EntityContainer(deserializeIdentifyables: false);

            var spoilStats = new Dictionary<EntityCategory, float>();
            var lastSpoilUpdateFromServ = 0L;
            // Spoilage figures are filled only when "spoilInfo" is present. Then every category
            // the config marks as spoiled gets an entry, 0 when the server sent none. Without
            // spoilInfo the dictionary stays empty and the last update time is 0.
            if (data.ContainsKey("spoilInfo"))
            {
                var spoilInfo = data.GetCommandData("spoilInfo");
                lastSpoilUpdateFromServ = spoilInfo.GetLong("lastUpdateTime");
                foreach (var category in BasesConfig.Instance.GetSpoiledCategories())
                {
                    var categoryName = Entity.EntityCategoryToName(category);
                    if (spoilInfo.ContainsKey(categoryName))
                        spoilStats.Add(category, spoilInfo.GetFloat(categoryName));
                    else 
                        spoilStats.Add(category, 0);
                }
            }

            return new BaseModel2(
                                           baseId: id,
                                           playerId: playerId,
                                           index: index,
                                           name: name,
                                           type: type,
                                           expireAt: expireAt,
                                           buildings: buildings,
                                           constructionLine: constructionLine,
                                           movement: movement,
                                           location: location,
                                           accessLevel: level,
                                           inspectionTime: servt,
                                           resources: resources,
                                           robbedResources: robbedResources,
                                           isDiplomacyBase: false,
                                           spoilResources: spoilStats,
                                           lastSpoilUpdate: lastSpoilUpdateFromServ);
        }

        /// <summary>
        /// Builds a view-only base for diplomacy: no buildings, empty conveyor lines with conveyer
        /// id -1, a blank MovementModel, no spoilage data and inspection time -1. The index comes
        /// from the caller, not the payload. "location" must be present, while a missing "name" or
        /// "accessLevelId" falls back to a placeholder name or to defaultAccessLevel.
        /// </summary>
        public static BaseModel2 CreateFromDiplomacy(CommandData data, long playerId, ObtainedAccessLevel defaultAccessLevel, int baseInd)
        {
            long id = data.GetLong("id");
            int index = baseInd;
            var type = BaseType.MAIN_DEFAULT;
            var expireAt = long.MaxValue;
            var buildings = new Dictionary<long, BuildingModel>();
            ObtainedAccessLevel level;
            if (data.ContainsKey("accessLevelId"))
            {
                level = (ObtainedAccessLevel)data.GetInt("accessLevelId");
            }
            else
            {
                level = defaultAccessLevel;
            }
            var loadingLineBuildings = new List<long>();
            var unloadingLineBuildings = new List<long>();
            MovementModel movement = new MovementModel(null, 0, 0);
            string name;
            if (data.ContainsKey("name"))
            {
                name = data.GetString("name");
            }
            else
            {
                name = "Unknown asteroid name";
            }

            OortLocationModel location = OortLocationModelDeserializer.Create(data.GetCommandData("location"));
            var constructionLine = new ConstructionLine(loadingLineBuildings, unloadingLineBuildings, id, -1L, playerId);
            EntityContainer resources = new EntityContainer(deserializeIdentifyables: false);
            return new BaseModel2(
                                           baseId: id,
                                           playerId: playerId,
                                           index: index,
                                           name: name,
                                           type: type,
                                           expireAt: expireAt,
                                           buildings: buildings,
                                           constructionLine: constructionLine,
                                           movement: movement,
                                           location: location,
                                           accessLevel: level,
                                           inspectionTime: -1L,
                                           resources: resources,
                                           robbedResources: null,
                                           isDiplomacyBase: true,
                                           spoilResources: null,
                                           lastSpoilUpdate: 0L);
        }

        /// <summary>
        /// Builds an alien base from separate robbed-resources and starbase payloads. The starbase
        /// is its only building. Its own resources container starts empty, while the robbed
        /// container is created with identifyables deserialized.
        /// </summary>
        public static BaseModel2 CreateFromAlien(CommandData robbedResourcesData,
                                               CommandData starbaseData,
                                               string AIName,
                                               ObtainedAccessLevel accessLevel,
                                               long AIPlayerId,
                                               long AIBaseId,
                                               long inspectionTime,
                                               IReadonlyOortLocationModel location
            )
        {
            int index = -1; // it'll be alien, there is no index for aliens, so we r using just some const
            BaseType type = BaseType.ALIEN;
            var expireAt = long.MaxValue;
            var buildings = new Dictionary<long, BuildingModel>();
            var loadingLineBuildings = new List<long>();
            var unloadingLineBuildings = new List<long>();

            MovementModel movement = new MovementModel(null, 0, 0);

            string name = AIName;

            var constructionLine = new ConstructionLine(loadingLineBuildings, unloadingLineBuildings, AIBaseId, -1L, AIPlayerId);
            var robbedResources = new EntityContainer(robbedResourcesData, true, false);

            var starbase = StarbaseModelDeserialier.CreateAlien(starbaseData, AIPlayerId, AIBaseId);
            buildings.Add(starbase.Id, starbase);

            // Coordinates are copied from the read-only location into a new OortLocationModel, so
            // the base holds its own location object.
            OortLocationModel movementLocation = new OortLocationModel(location.Longitude, location.Latitude);
            return new BaseModel2(
                                               baseId: AIBaseId,
                                               playerId: AIPlayerId,
                                               index: index,
                                               name: name,
                                               type: type,
                                               expireAt: expireAt,
                                               buildings: buildings,
                                               constructionLine: constructionLine,
                                               movement: movement,
                                               location: movementLocation,
                                               accessLevel: accessLevel,
                                               inspectionTime: inspectionTime,
                                               resources: new EntityContainer(deserializeIdentifyables: false),
                                               robbedResources: robbedResources,
                                               isDiplomacyBase: false,
                                               spoilResources: null,
                                               lastSpoilUpdate: 0L);
        }

        
        /// <summary>
        /// Position is read from "movementStorage" when present: its optional "movement" entry and
        /// its required "location" entry. Without movementStorage the movement data passed on is
        /// null, and location comes from an optional top-level "location". With no location data at
        /// all, the base is placed at (0, 0).
        /// </summary>
        private static void GetMovementAndLocation(CommandData data, out OortLocationModel location, out MovementModel movement) 
        {
          
            var movementStorage = data.GetCommandDataOrNull("movementStorage");
            var movementData = movementStorage != null ? movementStorage.GetCommandDataOrNull("movement") : null;
            movement = MovementModelDeserializer.Create(movementData);
            CommandData locationData = movementStorage != null? movementStorage.GetCommandData("location") : data.GetCommandDataOrNull("location");
            if (locationData != null)
                location = OortLocationModelDeserializer.Create(locationData);
            else 
                location = new OortLocationModel(0, 0);          
        }

        /// <summary>
        /// Extension that re-parses position from a base payload and applies it to an existing
        /// BaseModel2, whose Location must be an OortLocationModel. Coordinates are written into
        /// the base's current location object instead of replacing it, so every holder of that
        /// object sees the change. The parsed movement model is temporary and is destroyed only
        /// after it has been passed to UpdateMovement.
        /// </summary>
        public static void UpdateMovementAndLocation(this BaseModel2 baseModel, CommandData baseData)
        {
            MovementModel movementModel;
            OortLocationModel locationModel;
            BaseModelDeserializer.GetMovementAndLocation(baseData, out locationModel, out movementModel);
            (baseModel.Location as OortLocationModel).SetLocation(locationModel.Longitude, locationModel.Latitude);
            baseModel.UpdateMovement(movementModel);
            movementModel.Destroy();
        }

        /// <summary>
        /// Writes val at index ind and grows the list with -1 placeholders when ind is past the
        /// end. Example: on an empty list, ind 2 and val 7 give [-1, -1, 7]; then ind 0 and val 5
        /// overwrite the first placeholder, giving [5, -1, 7]. A negative ind goes to the indexer,
        /// which throws ArgumentOutOfRangeException.
        /// </summary>
        static void AddOnPos(List<long> list, int ind, long val)
        {
            if (ind >= list.Count)
            {
                while (ind > list.Count)
                {
                    list.Add(-1);
                }
                list.Add(val);
            }
            else
            {
                list[ind] = val;
            }
        }

        /// <summary>
        /// Parses a resources payload and assigns it to the given player's base through
        /// SetToPlayer. The container itself is not returned.
        /// </summary>
        public static void DeserializeResources(CommandData resourcesData, bool deserializeIdentifyables,
            long baseId, long playerId)
        {
            var resources = new EntityContainer(resourcesData, deserializeIdentifyables, false);
            resources.SetToPlayer(baseId, playerId, deserializeIdentifyables);
        }


        /// <summary>
        /// Looks the base up among the current player's bases and refreshes its movement and
        /// location from data.
        /// </summary>
        public static void UpdateBaseFromCommandData(long id, CommandData data)
        {
            (AstroLords.Player.PlayerModel.CurrPlayer.GetBaseModel(id) as BaseModel2).UpdateMovementAndLocation(data);
        }
    }
}
