/*
 * The buildings a base's main building works on: the line, whose processes run at once (as many
 * as the CONSTRUCTION_LINE/CAPACITY buffable allows), and the queue of those waiting for a place
 * in it (WAITING_QUEUE/CAPACITY). Both keep building ids in order; -1 marks a place the server
 * left empty.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Observers;

namespace AstroLords.Base
{
    public class ConstructionLine : Observable, IReadonlyConstructionLine
    {
        /// <summary>
        /// With no buffs, the line holds one process and the queue holds none.
        /// </summary>
        private const int BaseLineCapacity = 1;
        private const int BaseQueueCapacity = 0;

        private readonly List<long> _line;
        private readonly List<long> _queue;
        private readonly long _baseId;
        private readonly long _conveyersBuildingId;
        private readonly long _playerId;

        public ConstructionLine(List<long> loadingLineBuildings, List<long> unloadingLineBuildings, long baseId, long conveyersBuildingId, long playerId)
        {
            // The input lists are copied, so Compact and later edits do not touch the caller's
            // lists.
            _line = new List<long>(loadingLineBuildings);
            _queue = new List<long>(unloadingLineBuildings);
            _baseId = baseId;
            _conveyersBuildingId = conveyersBuildingId;
            _playerId = playerId;
            // Dropping -1 shifts later ids forward: [5, -1, 7] becomes [5, 7], and 7 then has
            // index 1.
            Compact(_line);
            Compact(_queue);
        }

        private static void Compact(List<long> ids)
        {
            ids.RemoveAll(id => id == -1);
        }

        public bool QueueContains(long id)
        {
            return _queue.Contains(id);
        }

        public bool LineContains(long id)
        {
            return _line.Contains(id);
        }

        public long GetBuildingInLine(int ind)
        {
            // An out-of-range index gives -1, the same value as the empty marker.
            return ind >= 0 && ind < _line.Count ? _line[ind] : -1;
        }

        public long GetBuildingInQueue(int ind)
        {
            return ind >= 0 && ind < _queue.Count ? _queue[ind] : -1;
        }

        public int BuildingsInLineCount
        {
            get { return _line.Count; }
        }

        public int BuildingsInQueueCount
        {
            get { return _queue.Count; }
        }

        public int GetIndInQueue(long id)
        {
            // IndexOf gives -1 when the id is absent.
            return _queue.IndexOf(id);
        }

        public int GetIndInLine(long id)
        {
            return _line.IndexOf(id);
        }

        public int ConstructionLineCapacity
        {
            get { return BuffedValue(BaseLineCapacity, PredicateContainerManager.ConstructionLineCapacity); }
        }

        public int ConstructionQueueCapacity
        {
            get { return BuffedValue(BaseQueueCapacity, PredicateContainerManager.WaitingQueueCapacity); }
        }

        private int BuffedValue(int baseValue, string key)
        {
            // Builds a buffable bound only to the base id, reads it once and destroys it; each
            // capacity read reflects the current buffs.
            var buffable = new BuffableInt(baseValue, key, _playerId, new PredicatesCollection().AddBaseId((int)_baseId));
            int value = buffable.Value;
            buffable.Destroy();
            return value;
        }

        public bool HasFreePlaceInLine
        {
            // For example, capacity 1 with one building in the line gives false. The capacity is
            // read through buffs on each call.
            get { return _line.Count < ConstructionLineCapacity; }
        }

        public void AddToLine(long buildingId)
        {
            // Removing first means an id is never in both lists or twice in one. When the id was
            // present, Remove notifies as well, so observers hear twice.
            Remove(buildingId);
            // No capacity check happens here; the id goes to the end of the line.
            _line.Add(buildingId);
            NotifyObservers();
        }

        public void AddToQueue(long buildingId)
        {
            Remove(buildingId);
            _queue.Add(buildingId);
            NotifyObservers();
        }

        /// <summary>
        /// Takes the building out of the line or the queue; false when it was in neither.
        /// </summary>
        public bool Remove(long buildingId)
        {
            // The non-short-circuit | searches both lists even after a hit. List.Remove drops only
            // the first match.
            bool removed = _line.Remove(buildingId) | _queue.Remove(buildingId);
            if (removed)
            {
                NotifyObservers();
            }
            return removed;
        }

        /// <summary>
        /// Moves the first waiting building into the line; -1 when none waits.
        /// </summary>
        public long MoveFirstFromQueueToLine()
        {
            if (_queue.Count == 0)
            {
                return -1;
            }
            // Takes from the front, first in first out. There is no capacity check here;
            // ConstructionLineController checks HasFreePlaceInLine before each move.
            long buildingId = _queue[0];
            _queue.RemoveAt(0);
            _line.Add(buildingId);
            NotifyObservers();
            return buildingId;
        }

        public bool SwapInQueue(int first, int second)
        {
            // Any invalid position returns false with no change and no notification. Equal
            // positions swap an item with itself but still notify.
            if (first < 0 || second < 0 || first >= _queue.Count || second >= _queue.Count)
            {
                return false;
            }
            long buildingId = _queue[first];
            _queue[first] = _queue[second];
            _queue[second] = buildingId;
            NotifyObservers();
            return true;
        }

        public ConstructionLine Clone()
        {
            // The constructor copies both lists, so the clone and this line change independently.
            return new ConstructionLine(_line, _queue, _baseId, _conveyersBuildingId, _playerId);
        }

        public void UpdateFrom(ConstructionLine other)
        {
            // Both lists are replaced in place from the other line, then observers are told once.
            _line.Clear();
            _line.AddRange(other._line);
            _queue.Clear();
            _queue.AddRange(other._queue);
            NotifyObservers();
        }

        public void Destroy()
        {
            // Drops the observers; the lists are left as they are.
            ClearObservers();
        }

        public override string ToString()
        {
            return string.Format("[ConstructionLine: Line=({0}), Queue=({1})]", string.Join(",", _line), string.Join(",", _queue));
        }
    }
}
