/*
 * Builds a StarbaseModel from a starbase's data: the building keys (see BuildingModelDeserializer)
 * and {"enabled" (true when absent), "switching", "accelerated", "switchingStartDate",
 * "switchingEndDate", "cannons": [cannon data], "radars": [radar data],
 * "officers" / "artifacts" / "improves": {"capacity", "data": [card data]}}.
 * Every slot that StarbaseConfig lists is made; the data's entries fill them by "index".
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Datatypes;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Config;
using Astrolords.Datatypes;

namespace AstroLords.Base.Buildings
{
    static class StarbaseModelDeserialier
    {
        public static StarbaseModel Create(long id, long baseId, long playerId, EntityType type, HexCoo[] positions, int level,
            ProcessType processType, ConveyorModel processConveyor, CommandData data)
        {
            // Missing keys give an enabled starbase with no switch under way and both times 0.
            var starbaseSwitch = new StarbaseSwitch(
                data.GetBool("enabled", true),
                data.GetBool("switching", false),
                data.GetBool("accelerated", false),
                data.GetLong("switchingStartDate", 0L),
                data.GetLong("switchingEndDate", 0L));

            var cannons = new List<StarbaseCannonModel>();
            // ReadSlots returns slots in ascending index order, so list position matches the slot
            // index when the indexes run 0..n-1. Each model is given its index.
            foreach (KeyValuePair<int, CommandData> slot in ReadSlots(data, "cannons", StarbaseConfig.Instance.CannonSlotsCount))
            {
                cannons.Add(new StarbaseCannonModel(slot.Value, slot.Key, baseId, playerId));
            }
            var radars = new List<StarbaseRadarModel>();
            foreach (KeyValuePair<int, CommandData> slot in ReadSlots(data, "radars", StarbaseConfig.Instance.RadarSlotsCount))
            {
                radars.Add(new StarbaseRadarModel(slot.Value, slot.Key, baseId, playerId));
            }

            return new StarbaseModel(id, baseId, playerId, type, positions, level, processType, processConveyor,
                starbaseSwitch, cannons, radars, ReadCards(data));
        }

        /// <summary>
        /// An alien's starbase, which stands on no hex and works on nothing.
        /// </summary>
        public static StarbaseModel CreateAlien(CommandData starbaseData, long playerId, long baseId)
        {
            // Null data is treated as empty, so every key takes its default: id -1, type Starbase,
            // level 1, enabled, empty slots and no cards.
            CommandData data = starbaseData ?? new CommandData();
            long id = data.GetLong("id", -1L);
            // The stored building type is read as an int and cast to EntityType.
            EntityType type = data.ContainsKey("buildingType") ? (EntityType)data.GetInt("buildingType") : EntityType.Starbase;
            int level = data.GetInt("level", 1);
            // An empty position array, NORMAL process and no conveyor stand for a building that
            // occupies no hex and runs nothing.
            return Create(id, baseId, playerId, type, new HexCoo[0], level, ProcessType.NORMAL, null, data);
        }

        /// <summary>
        /// The data of each slot by index, an empty entry for each slot the data leaves out.
        /// </summary>
        private static SortedDictionary<int, CommandData> ReadSlots(CommandData data, string key, int slotsCount)
        {
            // A sorted dictionary hands the slots to Create in index order.
            var slots = new SortedDictionary<int, CommandData>();
            if (data.ContainsKey(key))
            {
                ArrayList items = data.GetArray(key);
                for (int i = 0; i < items.Count; i++)
                {
                    // Entries that are not CommandData are skipped.
                    CommandData item = items[i] as CommandData;
                    if (item != null)
                    {
                        // An entry without "index" takes its array position, and a repeated index
                        // keeps the later entry. For example, [{"index":2}, {}] fills slots 2 and
                        // 1.
                        slots[item.GetInt("index", i)] = item;
                    }
                }
            }
            // Fills every gap in 0..slotsCount-1 with empty data. Indexes at or above slotsCount
            // from the data are kept too, so slotsCount 3 with data indexes 1 and 4 gives keys 0,
            // 1, 2 and 4.
            for (int i = 0; i < slotsCount; i++)
            {
                if (!slots.ContainsKey(i))
                {
                    slots[i] = new CommandData();
                }
            }
            return slots;
        }

        private static CardsHolder ReadCards(CommandData data)
        {
            var cards = new CardsHolder();
            // Each group adds its cards to the one shared holder and returns its capacity. A
            // missing group adds no cards and gives capacity 0.
            int officersCapacity = ReadCardsGroup(data, "officers", card => cards.Add(new OfficerModel(card, true)));
            int artefactsCapacity = ReadCardsGroup(data, "artifacts", card => cards.Add(new ArtefactModel(card)));
            int improvesCapacity = ReadCardsGroup(data, "improves", card => cards.Add(new ImproveModel(card, true)));
            // Capacities are passed in the order artefacts, improves, officers, unlike the order
            // in which they are read.
            cards.SetCapatities(artefactsCapacity, improvesCapacity, officersCapacity);
            return cards;
        }

        private static int ReadCardsGroup(CommandData data, string key, System.Action<CommandData> add)
        {
            CommandData group = data.GetCommandDataOrNull(key);
            if (group == null)
            {
                return 0;
            }
            // A group without "data" still supplies its capacity.
            if (group.ContainsKey("data"))
            {
                foreach (object card in group.GetArray("data"))
                {
                    // Every entry of "data" must be CommandData; the cast throws on anything else.
                    add((CommandData)card);
                }
            }
            return group.GetInt("capacity", 0);
        }
    }
}
