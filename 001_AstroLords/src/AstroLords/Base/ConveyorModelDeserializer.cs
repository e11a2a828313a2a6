/*
 * Reads process slots from a building's "conveyer" data. The main building's holds the slots that
 * work on buildings: {"line": [slot, ...], "queue": [slot, ...]}, the processes being worked and
 * those waiting, in order. A factory's holds its production slots: {"slots": [slot, ...]}.
 * slot: {"id", "buildingId" (the building worked on), "processType" (ProcessType name; NORMAL for
 * production), "type" (the entity made: the building type being built or the branch, or the
 * product), "quantity" (ordered count, 1 for buildings), "points" (work points done),
 * "lastUpdateTime" (server ms the points were counted at), "paused", "autoPaused", "position"
 * (place in its list; the list index when absent)}.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Datatypes;
using AstroLords.Domain;
using Astrolords.Datatypes;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Base
{
    public static class ConveyorModelDeserializer
    {
        public const string LineKey = "line";
        public const string QueueKey = "queue";
        public const string SlotsKey = "slots";

        public static ConveyorModel GetBuildingConveyorFromMainBuildingConveyors(CommandData conveyors, long buildingId,
            long baseId, int baseIndex, long playerId, EntityType buildingType, int level)
        {
            bool isLoading;
            int position;
            return GetBuildingConveyorFromMainBuildingConveyors(conveyors, buildingId, baseId, baseIndex, playerId,
                buildingType, level, out isLoading, out position);
        }

        /// <summary>
        /// The slot that works on the building, or null; isLoading tells whether it is in the line
        /// (rather than in the queue), position its place there.
        /// </summary>
        public static ConveyorModel GetBuildingConveyorFromMainBuildingConveyors(CommandData conveyors, long buildingId,
            long baseId, int baseIndex, long playerId, EntityType buildingType, int level, out bool isLoading, out int position)
        {
            isLoading = false;
            position = -1;
            if (conveyors == null)
            {
                return null;
            }
            foreach (string key in new[] { LineKey, QueueKey })
            {
                ArrayList slots = conveyors.ContainsKey(key) ? conveyors.GetArray(key) : null;
                if (slots == null)
                {
                    continue;
                }
                for (int i = 0; i < slots.Count; i++)
                {
                    CommandData slot = slots[i] as CommandData;
                    if (slot == null || !slot.ContainsKey("buildingId") || slot.GetLong("buildingId") != buildingId)
                    {
                        continue;
                    }
                    isLoading = key == LineKey;
                    position = slot.ContainsKey("position") ? slot.GetInt("position") : i;
                    return CreateBuildingModificationConveyor(slot, buildingId, baseId, baseIndex, playerId, buildingType, level, !isLoading);
                }
            }
            return null;
        }

        private static ConveyorModel CreateBuildingModificationConveyor(CommandData slot, long buildingId, long baseId,
            int baseIndex, long playerId, EntityType buildingType, int level, bool inQueue)
        {
            ProcessType process = slot.ContainsKey("processType")
                ? (ProcessType)Enum.Parse(typeof(ProcessType), slot.GetString("processType"), true)
                : (level == 0 ? ProcessType.CONSTRUCTION : ProcessType.UPGRADE);
            EntityType resultType = slot.ContainsKey("type") ? (EntityType)slot.GetInt("type") : buildingType;
            ProductConfig config = BuildingConfig.GetBuildingModificationProductConfig(buildingType, level, process, resultType);
            if (config == null)
            {
                Debug.LogError(string.Format("No {0} config for building {1} of level {2}", process, buildingType, level));
            }
            return Create(slot, baseId, baseIndex, playerId, buildingId, buildingType, level, process, resultType, config, null, 1, inQueue);
        }

        /// <summary>
        /// The factory's slot that makes the type, from the factory's conveyer data; an empty slot
        /// when the data holds none for the type.
        /// </summary>
        public static ConveyorModel GetFactoryConveyorOfType(EntityType type, CommandData conveyer, long buildingId,
            long baseId, int baseIndex, long playerId, EntityType buildingType, int level)
        {
            ConveyorSlotConfig slotConfig = GetSlotConfig(buildingType, level, type);
            CommandData slot = FindSlot(conveyer, type);
            if (slot == null)
            {
                return CreateEmptyFactoryConveyor(type, buildingId, baseId, baseIndex, playerId, buildingType, level, slotConfig);
            }
            return Create(slot, baseId, baseIndex, playerId, buildingId, buildingType, level, ProcessType.NORMAL, type,
                slotConfig == null ? null : slotConfig.Product, slotConfig, 0, false);
        }

        /// <summary>
        /// One slot for each product of the factory's level, in the config's order, filled from the
        /// conveyer data where it names the product.
        /// </summary>
        public static List<ConveyorModel> GetFactoryConveyors(CommandData conveyer, long buildingId, long baseId,
            int baseIndex, long playerId, EntityType buildingType, int level)
        {
            var result = new List<ConveyorModel>();
            BuildingConfig config = BuildingConfig.GetBuildingConfig(buildingType);
            BuildingLevelConfig levelConfig = config == null || level <= 0 ? null : config.GetLevelConfig(level);
            if (levelConfig == null)
            {
                return result;
            }
            foreach (EntityType product in levelConfig.ConveyorSlots.Keys)
            {
                result.Add(GetFactoryConveyorOfType(product, conveyer, buildingId, baseId, baseIndex, playerId, buildingType, level));
            }
            return result;
        }

        public static ConveyorModel CreateEmptyFactoryConveyor(EntityType type, long buildingId, long baseId, int baseIndex,
            long playerId, EntityType buildingType, int level, ConveyorSlotConfig slotConfig)
        {
            return new ConveyorModel(-1, baseId, baseIndex, playerId, buildingId, buildingType, level, ProcessType.NORMAL, type,
                slotConfig == null ? null : slotConfig.Product, slotConfig, 0, 0, AppGlobalVariables.ServerTick, false, false, false);
        }

        private static ConveyorSlotConfig GetSlotConfig(EntityType buildingType, int level, EntityType product)
        {
            BuildingConfig config = BuildingConfig.GetBuildingConfig(buildingType);
            BuildingLevelConfig levelConfig = config == null || level <= 0 ? null : config.GetLevelConfig(level);
            ConveyorSlotConfig slotConfig;
            if (levelConfig == null || !levelConfig.ConveyorSlots.TryGetValue(product, out slotConfig))
            {
                Debug.LogError(string.Format("Building {0} of level {1} makes no {2}", buildingType, level, product));
                return null;
            }
            return slotConfig;
        }

        private static CommandData FindSlot(CommandData conveyer, EntityType type)
        {
            if (conveyer == null || !conveyer.ContainsKey(SlotsKey))
            {
                return null;
            }
            foreach (object item in conveyer.GetArray(SlotsKey))
            {
                CommandData slot = item as CommandData;
                if (slot != null && slot.ContainsKey("type") && slot.GetInt("type") == (int)type)
                {
                    return slot;
                }
            }
            return null;
        }

        private static ConveyorModel Create(CommandData slot, long baseId, int baseIndex, long playerId, long buildingId,
            EntityType buildingType, int level, ProcessType process, EntityType resultType, ProductConfig config,
            ConveyorSlotConfig slotConfig, int defaultCount, bool inQueue)
        {
            long id = slot.GetLong("id");
            int count = slot.ContainsKey("quantity") ? slot.GetInt("quantity") : defaultCount;
            if (process != ProcessType.NORMAL && count <= 0)
            {
                count = 1;
            }
            double points = slot.ContainsKey("points") ? Convert.ToDouble(slot.GetRawValue("points"), System.Globalization.CultureInfo.InvariantCulture) : 0;
            long lastUpdateTime = slot.ContainsKey("lastUpdateTime") ? slot.GetLong("lastUpdateTime") : AppGlobalVariables.ServerTick;
            bool paused = slot.ContainsKey("paused") && slot.GetBool("paused");
            bool autoPaused = slot.ContainsKey("autoPaused") && slot.GetBool("autoPaused");
            return new ConveyorModel(id, baseId, baseIndex, playerId, buildingId, buildingType, level, process, resultType,
                config, slotConfig, count, points, lastUpdateTime, paused, autoPaused, inQueue);
        }
    }
}
