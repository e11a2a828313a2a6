/*
 * Previews what the main building would provide at a given level: storage for crystals, minibots,
 * microchips, shells and people, plus energy and science output. TangleToLevelConfig takes
 * buffable values from the shown base and puts them in custom-buff mode. It feeds them the level's
 * buff configs resolved against the main building, writes the results to labels and destroys the
 * values. It also shows the asteroid name and caps the rename input at the configured length.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Player;
using UnityEngine;

/// <summary>
/// Holds label references only; every figure is recomputed in each TangleToLevelConfig call.
/// </summary>
public class MainBuildingPanel : MonoBehaviour
{
    /// <summary>
    /// Метка выработки энергии
    /// </summary>
    [SerializeField]
    private UILabel _labelEnergyProduction;

    [SerializeField]
    private UILabel _labelScienceProduction;

    /// <summary>
    /// Метка вместимости поселенцев
    /// </summary>
    [SerializeField]
    private UILabel _labelStoragePeople;

    /// <summary>
    /// Метка количества кристаллов на складе
    /// </summary>
    [SerializeField]
    private UILabel _labelStorageCrystals;

    /// <summary>
    /// Метка количества миниботов на складе
    /// </summary>
    [SerializeField]
    private UILabel _labelStorageMinibots;

    /// <summary>
    /// Метка количества микрочипов на складе
    /// </summary>
    [SerializeField]
    private UILabel _labelStorageMicrochips;

    /// <summary>
    /// Метка количества ракет на складе
    /// </summary>
    [SerializeField]
    private UILabel _labelStorageShells;

    [SerializeField]
    private UILabel _asteroidNameLabel;

    [SerializeField]
    private UIInput _asteroidInput;

    private bool wasRename;

    /// <summary>
    /// Свяжите виджеты с данными уровня конфигурации
    /// </summary>
    /// <param name="inLevelConfig">Уровень конфигурации.</param>
    public void TangleToLevelConfig(BaseLogic.BuildingLevelConfig inLevelConfig)
    {
        IReadonlyBuildingModel mainBuilding = BaseView2.ShownBase.GetBuildingByType(EntityType.MainBuilding);

        // Each value obtained here is destroyed at the end of the method, after its label is
        // written; a new category needs the same treatment in both places.
        BuffableInt cristalsCapacity = BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Resource);
        BuffableInt minibotsCapacity = BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Minibot);
        BuffableInt microchipsCapacity = BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Microchip);
        BuffableInt shellsCapacity = BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Shell);
        BuffableInt peopleCapacity = BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.People);
        BuffableInt energyCapacity = BaseView2.ShownBase.EnergyGenerationBuffClone;
        BuffableInt scienceCapacity = BaseView2.ShownBase.ScienceGenerationBuffClone;

        // Put in custom-buff mode before the level's buffs are added, so the preview is built from
        // those buffs.
        cristalsCapacity.SetUseOnlyCustomBuffs(true);
        minibotsCapacity.SetUseOnlyCustomBuffs(true);
        microchipsCapacity.SetUseOnlyCustomBuffs(true);
        shellsCapacity.SetUseOnlyCustomBuffs(true);
        peopleCapacity.SetUseOnlyCustomBuffs(true);
        energyCapacity.SetUseOnlyCustomBuffs(true);
        scienceCapacity.SetUseOnlyCustomBuffs(true);

        List<Buff> buffs = new List<Buff>();

        // Copies of the level's configs are resolved one by one against the main building found
        // above, filling its macros.
        foreach (BuffConfig buffConfigCopy in inLevelConfig.GetBuffConfigsCopy())
        {
            buffs.Add(BuildingModel.SolveMacrosForBuilding(mainBuilding, buffConfigCopy));
        }

        // The same full list goes to every value; each receives all the level's buffs, not only
        // those for its own category.
        cristalsCapacity.AddCustomBuffs(buffs);
        minibotsCapacity.AddCustomBuffs(buffs);
        microchipsCapacity.AddCustomBuffs(buffs);
        shellsCapacity.AddCustomBuffs(buffs);
        peopleCapacity.AddCustomBuffs(buffs);
        energyCapacity.AddCustomBuffs(buffs);
        scienceCapacity.AddCustomBuffs(buffs);

        // Read after every buff has been added and before the values are destroyed below.
        _labelStorageCrystals.text = cristalsCapacity.Value.ToString();
        _labelStorageMinibots.text = minibotsCapacity.Value.ToString();
        _labelStorageMicrochips.text = microchipsCapacity.Value.ToString();
        _labelStorageShells.text = shellsCapacity.Value.ToString();
        _labelStoragePeople.text = peopleCapacity.Value.ToString();
        _labelEnergyProduction.text = energyCapacity.Value.ToString();
        _labelScienceProduction.text = scienceCapacity.Value.ToString();

        UpdateAsteroidName();

        cristalsCapacity.Destroy();
        minibotsCapacity.Destroy();
        microchipsCapacity.Destroy();
        shellsCapacity.Destroy();
        peopleCapacity.Destroy();
        energyCapacity.Destroy();
        scienceCapacity.Destroy();
    }

    private void OnEnable()
    {
        // reset rename flag
        this.wasRename = false;

        if (this._asteroidInput != null)
        {
            // Caps typed rename input at the configured maximum name length, reapplied on each
            // enable.
            this._asteroidInput.maxChars = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.MaxNameLength;
        }
    }

    private void OnDisable()
    {
        this.wasRename = false;
    }

    /// <summary>
    /// Обновление имени астероида.
    /// </summary>
    public void UpdateAsteroidName()
    {
        if (this._asteroidNameLabel != null)
        {
            // The label is optional; with none assigned the call does nothing.
            this._asteroidNameLabel.text = BaseView2.ShownBase.Name;
        }
    }
}
