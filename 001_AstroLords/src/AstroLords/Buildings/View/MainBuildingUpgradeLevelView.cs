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

        public static void CalcMainBuildingParameters(int level, out int storageCrystals,
            out int storageMinibots, out int storageMicrochips, out int labelStorageShells,
            out int labelStoragePeople, out int labelEnergyProduction, out int labelScienceProduction)
        {
            var levelConfig = BuildingConfig.GetBuildingConfig(EntityType.MainBuilding)
                .GetLevelConfig(level);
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
            var buffableEnergyProductionStorageCapacity = BaseView2.ShownBase.EnergyGenerationBuffClone;
            var buffableScienceProductionStorageCapacity = BaseView2.ShownBase.ScienceGenerationBuffClone;

            buffableStorageCrystalStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStorageMinibotStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStorageMicrochipStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStorageShellStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableStoragePeopleStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableEnergyProductionStorageCapacity.SetUseOnlyCustomBuffs(true);
            buffableScienceProductionStorageCapacity.SetUseOnlyCustomBuffs(true);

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
            buffableEnergyProductionStorageCapacity.AddCustomBuffs(macrosBuffs);
            buffableScienceProductionStorageCapacity.AddCustomBuffs(macrosBuffs);

            storageCrystals = buffableStorageCrystalStorageCapacity.Value;
            storageMinibots = buffableStorageMinibotStorageCapacity.Value;
            storageMicrochips = buffableStorageMicrochipStorageCapacity.Value;
            labelStorageShells = buffableStorageShellStorageCapacity.Value;
            labelStoragePeople = buffableStoragePeopleStorageCapacity.Value;
            labelEnergyProduction = buffableEnergyProductionStorageCapacity.Value;
            labelScienceProduction = buffableScienceProductionStorageCapacity.Value;

            buffableStorageCrystalStorageCapacity.Destroy();
            buffableStorageMinibotStorageCapacity.Destroy();
            buffableStorageMicrochipStorageCapacity.Destroy();
            buffableStorageShellStorageCapacity.Destroy();
            buffableStoragePeopleStorageCapacity.Destroy();
            buffableEnergyProductionStorageCapacity.Destroy();
            buffableScienceProductionStorageCapacity.Destroy();
        }

        public void InitLevel(int level)
        {
            int storageCrystals, storageMinibots, storageMicrochips, labelStorageShells,
                labelStoragePeople, labelEnergyProduction, labelScienceProduction;

            CalcMainBuildingParameters(level, out storageCrystals, out storageMinibots, 
                out storageMicrochips, out labelStorageShells, out labelStoragePeople, 
                out labelEnergyProduction, out labelScienceProduction);

            _labelStorageCrystals.text = storageCrystals.ToString();
            _labelStorageMinibots.text = storageMinibots.ToString();
            _labelStorageMicrochips.text = storageMicrochips.ToString();
            _labelStorageShells.text = labelStorageShells.ToString();
            _labelStoragePeople.text = labelStoragePeople.ToString();
            _labelEnergyProduction.text = labelEnergyProduction.ToString();
            _labelScienceProduction.text = labelScienceProduction.ToString();

            UpdateAsteroidName();
        }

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

        public void UpdateAsteroidName()
        {
            if (_asteroidNameLabel != null)
            {
                _asteroidNameLabel.text = BaseView2.ShownBase.Name;
            }
        }
    }
}
