/*
 * Shows how many products a factory makes at once, now and at the next level of the chosen
 * branch.
 */
using AstroLords.Base.Buildings;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class FactoryBuildingUpgradeView : MonoBehaviour
    {
        [SerializeField] private UILabel _currentConveyors;
        [SerializeField] private UILabel _nextConveyors;

        public void Init(IReadonlyProducingBuildingModel factory, EntityType branch)
        {
            _currentConveyors.text = factory.ConveyorsCount.ToString();
            BuildingConfig config = BuildingConfig.GetBuildingConfig(branch);
            int nextCount = config == null || factory.Level + 1 > config.MaxLevel
                ? factory.ConveyorsCount
                : config.GetLevelConfig(factory.Level + 1).ConveyorSlots.Count;
            _nextConveyors.text = nextCount.ToString();
        }
    }
}
