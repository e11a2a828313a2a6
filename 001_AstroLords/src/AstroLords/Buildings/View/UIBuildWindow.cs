/*
 * The alerts of the construction window.
 */
namespace AstroLords.Buildings.View
{
    public static class UIBuildWindow
    {
        /// <summary>
        /// Tells what the base lacks for a process to work; processWillWait tells that the process
        /// starts anyway and waits until the base can feed it.
        /// </summary>
        public static void ShowNotEnoughWorkersEnergyForConstructionAlert(bool enoughWorkers, bool enoughEnergy, bool processWillWait)
        {
            if (enoughWorkers && enoughEnergy)
            {
                return;
            }
            string key = !enoughWorkers && !enoughEnergy ? "NOT_ENOUGH_WORKERS_AND_ENERGY" : !enoughEnergy ? "NOT_ENOUGH_ENERGY" : "NOT_ENOUGH_WORKERS";
            if (processWillWait)
            {
                key += "_PROCESS_WILL_WAIT";
            }
            PopUpController.Instance.showAlertWithMessageKey(key);
        }
    }
}
