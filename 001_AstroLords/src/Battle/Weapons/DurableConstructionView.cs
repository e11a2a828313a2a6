/*
 * Adds an end time to a construction and destroys it on the first update whose battle time passes
 * that end time.
 */
using UnityEngine;

namespace Battle.Weapons
{
    public class DurableConstructionView : ConstructionView
    {
        private long _endTime;

        /// <summary>
        /// The end time is stored before Init so it is in place before any update arrives.
        /// </summary>
        protected void InitDurableConstructionView(long id, Vector3 pos, Vector3 direction, long endTime)
        {
            _endTime = endTime;
            Init(id, pos, direction);
        }

        protected override void UpdateConstruction(long battleTime)
        {
            base.UpdateConstruction(battleTime);
            // The IsDestroyed guard stops a second Destroy and pool push on later ticks.
            if (!IsDestroyed)
            {
                // Strictly greater: with end time 1000 the view survives tick 1000 and is
                // destroyed at 1001.
                if (battleTime > _endTime)
                {
                    Destroy();
                }
            }
        }
    }
}
