/*
 * Lists every weapon-producing conveyor on the shown base as a row with its building, level,
 * weapon, order slots and hourly output. It sums the hourly output of running conveyors into
 * TotalWeaponProduction. Load runs on each enable and rebuilds both the rows and the total from
 * scratch. The static Instance lets other code read the total from the most recently awakened
 * panel.
 */
using System;
using AstroLords.Base;
using AstroLords.Player;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Account;

/// <summary>
/// Creates a info panels with weapon productions filled.
/// </summary>
public class FilteredWeaponProductionPanel : FilteredPanel
{
    /// <summary>
    /// Hourly weapon output summed over conveyors that are assigned and not paused; it holds a
    /// valid figure only after Load has run.
    /// </summary>
    [HideInInspector]
    public float TotalWeaponProduction = 0;
    public static FilteredWeaponProductionPanel Instance { get; private set; }
    private void Awake()
    {
        // Each Awake overwrites the reference, so with several panels in the scene Instance points
        // at the last one awakened.
        Instance = this;
    }

    /// <summary>
    /// An editor method, called after a monobehaviour has ebeen enabled.
    /// </summary>
    private void OnEnable()
    {
        this.Load();
    }

    /// <summary>
    /// Do the loading.
    /// </summary>
    public override void Load()
    {
        // clear out all
        this.ClearItems();
        
        TotalWeaponProduction = 0;

        // for all buildings of a current base
        foreach (IReadonlyBuildingModel building in BaseView2.ShownBase.Buildings)
        {
            // Buildings that don't implement the producing interface have no conveyors and are
            // skipped.
            IReadonlyProducingBuildingModel producingBuilding = building as IReadonlyProducingBuildingModel;
            if (producingBuilding == null)
            {
                continue;
            }

            IEnumerable<IReadonlyConveyorModel> conveyors = producingBuilding.Conveyors;
            foreach (IReadonlyConveyorModel conveyor in conveyors)
            {
                // Only conveyors whose result type falls in the weapon category produce rows.
                if (Entity.EntityTypeToCategory(conveyor.ResultType) != EntityCategory.Shell)
                {
                    continue;
                }
                // now let's get a building level, name and so on.
                string buildingTitle = AstroLordsLocalization.getFormat(
                    "CURRENTBUILDING_{0}_TITLE", new object[] { Entity.EntityTypeToName(building.BuildingType) });
                string levelText = AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL");
                string levelValue = building.Level.ToString();

                string weaponTitle = AstroLordsLocalization.getFormat("weapons_{0}_TITLE", new object[] { Entity.EntityTypeToName( conveyor.ResultType) });

                string textName =
                    string.Format("{0}. {1}: {2}, {3}", buildingTitle, levelText, levelValue, weaponTitle);

                // and produced weapon
                // let's get a production
                float weaponsPerHour = conveyor.ProductsPerSecond*3600;
                // The rate is converted from per second to per hour, e.g. 0.0125 per second gives
                // 45. A paused or unassigned conveyor shows 0 and is left out of the total.
                if (conveyor.IsPaused || !conveyor.IsAssigned)
                {
                    weaponsPerHour = 0;
                }
                else
                {
                    TotalWeaponProduction += weaponsPerHour;
                }
                // The 0.# format keeps at most one decimal, so 45 shows as "45" and 12.34 as
                // "12.3".
                string textValue = String.Format("{0:0.#} / {1}", weaponsPerHour,
                    AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));

                int spotsOccupied = conveyor.OrderedCount; // in orders
                // A conveyor holding one order while producing nothing shows 0 occupied slots; for
                // example, a paused conveyor with 1 of 3 orders reads "0/3". Higher counts are
                // shown as they are.
                if (spotsOccupied == 1 && weaponsPerHour == 0)
                {
                    spotsOccupied = 0;
                }
                int spotsCount = conveyor.MaxOrderCount; // in orders too

                string textSpots = string.Format("{0}/{1}", spotsOccupied, spotsCount);

                // then create a panel for all this info
                SpawnPanel(
                    new BuildingDescriptor(building.BuildingType, building.Level, building.Id),
                    textName, textSpots, textValue);
            }
        }

        // resource table
        if (this.gameObject.GetComponent<UIGrid>() != null)
        {
            this.gameObject.GetComponent<UIGrid>().repositionNow = true;
        }

        // or common table
        if (this.gameObject.GetComponent<UITable>() != null)
        {
            this.gameObject.GetComponent<UITable>().repositionNow = true;
        }

        // mark a table to be repositioned
        if (this._tableRefresh != null)
        {
            // Called after every row is spawned so the enclosing table lays out the complete list.
            this._tableRefresh.RepositionTable();
        }
    }
}
