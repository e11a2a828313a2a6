/*
 * Pauses automatically what a base cannot feed: while its energy or workers run short, the
 * switchable buildings and running processes are paused from the last one back; once enough is
 * free again, they resume in order, each as soon as its needs fit. Manually paused ones are left
 * alone. The check runs at most once a second of server time per base.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base.Buildings;

namespace AstroLords.Base
{
    /// <summary>
    /// Called per base from the base tick; it only toggles AutoPaused on buildings and processes,
    /// so what each item frees or uses again depends on its own consumption properties.
    /// </summary>
    public static class AutoPausingController
    {
        private const long UpdateInterval = 1000;

        /// <summary>
        /// Keyed by base id; each value is the ServerTick at which that base's check last ran.
        /// </summary>
        private static readonly Dictionary<long, long> LastUpdates = new Dictionary<long, long>();

        public static void OnLogin()
        {
            // Clearing on login makes every base run its first check of the session at once.
            LastUpdates.Clear();
        }

        internal static void Update(BaseModel2 baseModel)
        {
            long now = AppGlobalVariables.ServerTick;
            long lastUpdate;
            // With a last run at 5000 and now 5800, 5000 + 1000 > 5800 skips; at now 6000 the
            // check runs.
            if (LastUpdates.TryGetValue(baseModel.Id, out lastUpdate) && lastUpdate + UpdateInterval > now)
            {
                return;
            }
            // The time is stored before any work, so a check that changes nothing still waits a
            // full interval.
            LastUpdates[baseModel.Id] = now;

            List<IAutoPausable> pausables = GetPausables(baseModel);
            int freeEnergy = baseModel.FreeEnergy;
            int freeWorkers = baseModel.FreeWorkers;

            // Walks from the end of the list and stops as soon as energy and workers are both
            // non-negative.
            for (int i = pausables.Count - 1; i >= 0 && (freeEnergy < 0 || freeWorkers < 0); i--)
            {
                IAutoPausable pausable = pausables[i];
                if (pausable.AutoPaused)
                {
                    continue;
                }
                // Items that consume nothing would free nothing, so they are not paused.
                if (pausable.EnergyConsumption <= 0 && pausable.WorkerConsumption <= 0)
                {
                    continue;
                }
                int energy = pausable.AutoPausableEnergyConsumption;
                int workers = pausable.AutoPausableWorkersConsumption;
                pausable.AutoPaused = true;
                // With freeEnergy -5 and an item freeing 3, freeEnergy becomes -2 and the loop
                // goes on to the previous item.
                freeEnergy += energy;
                freeWorkers += workers;
            }

            // If pausing everything eligible still leaves a shortage, nothing is resumed this
            // check.
            if (freeEnergy < 0 || freeWorkers < 0)
            {
                return;
            }
            foreach (IAutoPausable pausable in pausables)
            {
                if (!pausable.AutoPaused)
                {
                    continue;
                }
                int energy = pausable.AutoPausableEnergyConsumption;
                int workers = pausable.AutoPausableWorkersConsumption;
                // Items that do not fit are skipped, not waited for: with 4 energy free, an item
                // needing 6 stays paused while a later one needing 3 resumes, leaving 1.
                if (energy > freeEnergy || workers > freeWorkers)
                {
                    continue;
                }
                pausable.AutoPaused = false;
                freeEnergy -= energy;
                freeWorkers -= workers;
            }
        }

        /// <summary>
        /// List order is the base's building order; for each building it is the building, then its
        /// current process, then its factory's conveyors that are assigned and not queued.
        /// </summary>
        private static List<IAutoPausable> GetPausables(BaseModel2 baseModel)
        {
            var result = new List<IAutoPausable>();
            foreach (IReadonlyBuildingModel building in baseModel.Buildings)
            {
                AddIfPausable(result, building as IAutoPausable);
                AddIfPausable(result, building.CurrProcessConveyor as IAutoPausable);
                IReadonlyProducingBuildingModel factory = building as IReadonlyProducingBuildingModel;
                if (factory != null)
                {
                    foreach (IReadonlyConveyorModel conveyor in factory.Conveyors)
                    {
                        if (conveyor.IsAssigned && !conveyor.IsInQueue)
                        {
                            AddIfPausable(result, conveyor as IAutoPausable);
                        }
                    }
                }
            }
            return result;
        }

        private static void AddIfPausable(List<IAutoPausable> list, IAutoPausable pausable)
        {
            // Null from a failed cast is dropped, and manually paused items never enter the list.
            if (pausable != null && !pausable.ManualPaused)
            {
                list.Add(pausable);
            }
        }
    }
}
