/*
 * The constructions standing in the battle (barriers, black holes, portals, quest markers), by id.
 * Init places the ones the battle data lists: {"constructionId": n, "constructionType":
 * EntityType, "pos": {x, y}, "size": n, "radius": n, "endTime": server ms, "team": "blue"|"red"}.
 * Update runs them and forgets the ones that ended.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

namespace Battle
{
    public class ConstructionManager
    {
        /// <summary>
        /// Holds one view per construction id. AddConstruction is the only method that writes
        /// entries, and a later view with the same id replaces the earlier one.
        /// </summary>
        private readonly Dictionary<long, ConstructionView> _constructions = new Dictionary<long, ConstructionView>();

        /// <summary>
        /// Creates the views only and never writes the dictionary itself; a null list does nothing.
        /// </summary>
        public void Init(ArrayList constructionsData)
        {
            if (constructionsData == null)
            {
                return;
            }
            foreach (CommandData data in constructionsData)
            {
                if (data == null)
                {
                    continue;
                }
                // Defaults for missing keys are: id -1, type Barrier, position the origin, end
                // time long.MaxValue and team Error.
                int id = data.GetInt("constructionId", -1);
                EntityType type = (EntityType)data.GetInt("constructionType", (int)EntityType.Barrier);
                Vector2 pos = data.ContainsKey("pos") ? data.GetVector2("pos") : Vector2.zero;
                long endTime = data.GetLong("endTime", long.MaxValue);
                AppGlobalConstants.UserTeam team = ReadTeam(data.GetString("team", string.Empty));

                // Only BlackHole gets its own view. Every other type, portals and quest markers
                // included, is placed as a barrier of "size" facing Vector3.right, and endTime and
                // team go unused for it.
                switch (type)
                {
                    case EntityType.BlackHole:
                        BlackHoleView.Create(id, pos, data.GetInt("radius", 0), endTime, true, team);
                        break;
                    default:
                        BarrierView.Create(id, pos, Vector3.right, data.GetInt("size", 0));
                        break;
                }
            }
        }

        /// <summary>
        /// Matching is case-sensitive: only "blue" and "red" map to teams, while "Blue", an empty
        /// string or any other text gives Error.
        /// </summary>
        private static AppGlobalConstants.UserTeam ReadTeam(string team)
        {
            switch (team)
            {
                case "blue":
                    return AppGlobalConstants.UserTeam.Alpha;
                case "red":
                    return AppGlobalConstants.UserTeam.Beta;
                default:
                    return AppGlobalConstants.UserTeam.Error;
            }
        }

        public void AddConstruction(ConstructionView construction)
        {
            if (construction == null)
            {
                return;
            }
            ConstructionView existing;
            // The old view is destroyed unless it is the same object or already destroyed, so
            // adding the same view twice changes nothing.
            if (_constructions.TryGetValue(construction.Id, out existing) && existing != construction && !existing.IsDestroyed)
            {
                existing.Destroy();
            }
            _constructions[construction.Id] = construction;
        }

        public void DestroyConstruction(int constructionId)
        {
            ConstructionView construction;
            if (!_constructions.TryGetValue(constructionId, out construction))
            {
                Debug.LogWarning("cannot find construction with id: " + constructionId);
                return;
            }
            // The entry goes even when the view was already destroyed; an unknown id is only
            // logged.
            _constructions.Remove(constructionId);
            if (!construction.IsDestroyed)
            {
                construction.Destroy();
            }
        }

        public void DestroyAll()
        {
            // Copying and clearing first leaves the map empty before any Destroy runs, and the
            // loop never walks the dictionary it empties.
            List<ConstructionView> constructions = new List<ConstructionView>(_constructions.Values);
            _constructions.Clear();
            foreach (ConstructionView construction in constructions)
            {
                if (construction != null && !construction.IsDestroyed)
                {
                    construction.Destroy();
                }
            }
        }

        public void Update(long battleTime)
        {
            if (_constructions.Count == 0)
            {
                return;
            }
            List<long> ended = null;
            // The loop walks a copy, so a construction's Update may add or remove entries without
            // breaking it; entries added meanwhile are first updated on the next call.
            foreach (KeyValuePair<long, ConstructionView> pair in new List<KeyValuePair<long, ConstructionView>>(_constructions))
            {
                ConstructionView construction = pair.Value;
                if (construction != null && !construction.IsDestroyed)
                {
                    ((IUpdatable)construction).Update(battleTime);
                }
                // This check runs again after Update, so a construction that ends during this call
                // is dropped in the same call: with ids 3 and 7 where 7 ends at this battleTime,
                // only 3 stays.
                if (construction == null || construction.IsDestroyed)
                {
                    if (ended == null)
                    {
                        ended = new List<long>();
                    }
                    ended.Add(pair.Key);
                }
            }
            // Removal waits until after the loop, and the list is made only when something ended.
            if (ended != null)
            {
                foreach (long id in ended)
                {
                    _constructions.Remove(id);
                }
            }
        }
    }
}
