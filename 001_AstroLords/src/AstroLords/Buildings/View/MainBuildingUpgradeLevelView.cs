/*
 * Works out and shows the main building's storage capacities and energy and science production for
 * a chosen level, plus the shown asteroid's name. CalcMainBuildingParameters clones the shown
 * base's buffable values, resolves that level's buff configs against the current main building,
 * and adds them to each clone as custom buffs. It then reads each clone's value and destroys the
 * clone. InitLevel writes the seven results into labels. The same component can be used for both
 * the current and the next level.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Player;
using Assets.Scripts.Clean.Configuration;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class MainBuildingUpgradeLevelView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _labelEnergyProduction;

        [SerializeField]
        private UILabel _labelScienceProduction;

        [SerializeField]
        private UILabel _labelStoragePeople;

        [SerializeField]
        private UILabel _labelStorageCrystals;

        [SerializeField]
        private UILabel _labelStorageMinibots;

        [SerializeField]
        private UILabel _labelStorageMicrochips;

        [SerializeField]
        private UILabel _labelStorageShells;

        [SerializeField]
        private UILabel _asteroidNameLabel;

        [SerializeField]
        private UIInput _asteroidInput;

        private bool wasRename;

        /// <summary>
        /// Static, and reads only from the shown base and building config, so it can be called
        /// without a view instance. Each out value comes from its own clone. The clones are made,
        /// switched to custom buffs only, fed the same resolved buff list, read, and then
        /// destroyed, in that order.
        /// </summary>
        public static void CalcMainBuildingParameters(int level, out int storageCrystals,
            out int storageMinibots, out int storageMicrochips, out int storageShells,
            out int storagePeople, out int energyProduction, out int scienceProduction)
        {
            var levelConfig = BuildingConfig.GetBuildingConfig(EntityType.MainBuilding)
                .GetLevelConfig(level);
            // Macros are resolved against the main building as it stands now, even when the level
            // asked for is a different one, such as the next level.
            var buildingModel = BaseView2.ShownBase.GetBuildingByType(EntityType.MainBuilding);

            var buffableStorageCrystalStorageCapacity = BaseView2.ShownBase
                .GetStorageCapacityBuffClone(EntityCategory.Resource);
            var buffableStorageMinibotStorageCapacity = BaseView2.ShownBase
                .GetStorageCapacityBuffClone(EntityCategory.Minibot);
            var buffableStorageMicrochipStorageCapacity = BaseView2.ShownBase
                .GetStorageCapacityBuffClone(EntityCategory.Microchip);
            var buffableStorageShellStorageCapacity = BaseView2.ShownBase
                .GetStorageCapacityBuffClone(EntityCategory.Shell);
            var buffableStoragePeopleStorageCapacity = BaseView2.ShownBase
                .GetStorageCapacityBuffClone(EntityCategory.People);
            var buffableEnergyProduction = BaseView2.ShownBase.EnergyGenerationBuffClone;
            var buffableScienceProduction = BaseView2.ShownBase.ScienceGenerationBuffClone;

            // Each clone is set to use only custom buffs before the level's buffs are added below.
            // This way, judging by the method name, the result follows the requested level's
            // config rather than whatever buffs the base already has.
            buffableStorageCrystalStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStorageMinibotStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStorageMicrochipStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStorageShellStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStoragePeopleStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableEnergyProduction.SetUseOnlyCustomBuffs(true);
            buffableScienceProduction.SetUseOnlyCustomBuffs(true);

            // Each buff config gives exactly one resolved buff, and this single list goes to all
            // seven clones.
            var macrosBuffs = new List<Buff>();
            var buffConfigsCopy = levelConfig.GetBuffConfigsCopy();
            foreach (var buffConfig in buffConfigsCopy)
            {
                macrosBuffs.Add(BuildingModel.SolveMacrosForBuilding(buildingModel, buffConfig));
            }

            buffableStorageCrystalStorageCapacity.AddCustomBuffs(macrosBuffs);
            buffableStorageMinibotStorageCapacity.AddCustomBuffs(macrosBuffs);
            buffableStorageMicrochipStorageCapacity.AddCustomBuffs(macrosBuffs);
            buffableStorageShellStorageCapacity.AddCustomBuffs(macrosBuffs);
            buffableStoragePeopleStorageCapacity.AddCustomBuffs(macrosBuffs);
            buffableEnergyProduction.AddCustomBuffs(macrosBuffs);
            buffableScienceProduction.AddCustomBuffs(macrosBuffs);

            // The values must be read here, before the clones are destroyed below.
            storageCrystals = buffableStorageCrystalStorageCapacity.Value;
            storageMinibots = buffableStorageMinibotStorageCapacity.Value;
            storageMicrochips = buffableStorageMicrochipStorageCapacity.Value;
            storageShells = buffableStorageShellStorageCapacity.Value;
            storagePeople = buffableStoragePeopleStorageCapacity.Value;
            energyProduction = buffableEnergyProduction.Value;
            scienceProduction = buffableScienceProduction.Value;

            // Every clone made above is destroyed once its value has been taken.
            buffableStorageCrystalStorageCapacity.Destroy();
            buffableStorageMinibotStorageCapacity.Destroy();
            buffableStorageMicrochipStorageCapacity.Destroy();
            buffableStorageShellStorageCapacity.Destroy();
            buffableStoragePeopleStorageCapacity.Destroy();
            buffableEnergyProduction.Destroy();
            buffableScienceProduction.Destroy();
        }

        /// <summary>
        /// Recomputes everything for the given level each time it is called. Nothing is cached
        /// between calls.
        /// </summary>
        public void InitLevel(int level)
        {
            int storageCrystals, storageMinibots, storageMicrochips, storageShells,
                storagePeople, energyProduction, scienceProduction;

            CalcMainBuildingParameters(level, out storageCrystals, out storageMinibots, 
                out storageMicrochips, out storageShells, out storagePeople, 
                out energyProduction, out scienceProduction);

            _labelStorageCrystals.text = storageCrystals.ToString();
            _labelStorageMinibots.text = storageMinibots.ToString();
            _labelStorageMicrochips.text = storageMicrochips.ToString();
            _labelStorageShells.text = storageShells.ToString();
            _labelStoragePeople.text = storagePeople.ToString();
            _labelEnergyProduction.text = energyProduction.ToString();
            _labelScienceProduction.text = scienceProduction.ToString();

            UpdateAsteroidName();
        }

        /// <summary>
        /// The input field is optional. When it exists, its length cap is refreshed from the bases
        /// config each time the view is enabled.
        /// </summary>
        private void OnEnable()
        {
            wasRename = false;
            if (_asteroidInput != null)
            {
                _asteroidInput.maxChars = BasesConfig.Instance.MaxNameLength;
            }
        }

        private void OnDisable()
        {
            wasRename = false;
        }

        /// <summary>
        /// The name label is optional. The text always comes from the currently shown base,
        /// whatever level this view displays.
        /// </summary>
        public void UpdateAsteroidName()
        {
            if (_asteroidNameLabel != null)
            {
                _asteroidNameLabel.text = BaseView2.ShownBase.Name;
            }
        }
    }
}
