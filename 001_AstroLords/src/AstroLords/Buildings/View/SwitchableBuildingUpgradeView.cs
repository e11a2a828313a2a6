/*
 * Shows what a pausable building holds while it works, now and at the next level of the chosen
 * branch.
 */
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Current values are read from the model; next values are computed for the branch.
    /// </summary>
    public class SwitchableBuildingUpgradeView : MonoBehaviour
    {
        [SerializeField] private UILabel _currentWorkers;
        [SerializeField] private UILabel _nextWorkers;
        [SerializeField] private UILabel _currentEnergy;
        [SerializeField] private UILabel _nextEnergy;

        /// <summary>
        /// A null building leaves all four labels as they were.
        /// </summary>
        public void Init(IReadonlySwitchableBuildingModel building, EntityType branch)
        {
            if (building == null)
            {
                return;
            }
            _currentWorkers.text = building.WorkersConsumptionWhenNotPaused.ToString();
            _currentEnergy.text = building.EnergyConsumptionWhenNotPaused.ToString();
            // The next value is built for the branch at level + 1 under this building's player,
            // base and id, so buffs for those apply.
            _nextWorkers.text = BuffedValue(BaseLogic.BuildingConfig.GetWorkersConsumptionWhenNotPausedBuffable(
                building.PlayerId, building.BaseId, building.Id, branch, building.Level + 1)).ToString();
            _nextEnergy.text = BuffedValue(BaseLogic.BuildingConfig.GetEnergyConsumptionWhenNotPausedBuffable(
                building.PlayerId, building.BaseId, building.Id, branch, building.Level + 1)).ToString();
        }

        /// <summary>
        /// Reads the buffable's value once and destroys it straight away, so none of these
        /// buffables is kept after Init.
        /// </summary>
        private static int BuffedValue(BuffableInt buffable)
        {
            int value = buffable.Value;
            buffable.Destroy();
            return value;
        }
    }
}
