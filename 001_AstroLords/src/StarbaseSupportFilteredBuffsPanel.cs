/*
 * Buff panel variant for the starbase support building. It extends the inherited filter conversion
 * with the shown starbase's building type name and the starbase ship type name. When the panel
 * looks in buildings, it replaces the inherited listing with two synthetic buffs: health-limit and
 * weapon-limit additions computed by StarbaseStatisticView. Each is keyed to the shown base id and
 * attributed to the starbase building. Both go through ShowBuff so they appear as ordinary buff
 * rows.
 */
using System.Collections.Generic;
using AstroLords.Domain.Account;
using AstroLords.Buildings.View;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Buffs;

/// <summary>
/// Adds a special buff panel for a starbase support building
/// </summary>
public class StarbaseSupportFilteredBuffsPanel : FilteredBuffsPanel
{
    /// <summary>
    /// Converts a buff filter
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    protected override string ConvertFilter(string filter)
    {
        // do conversion from the parent class
        filter = base.ConvertFilter(filter);

        // also replace a starbase type
        filter = filter.Replace("STARBASE_TYPE", Entity.EntityTypeToName(BaseView2.ShownBase.Starbase.BuildingType));
        // Runs after the base conversion and after STARBASE_TYPE is replaced; the two tokens don't
        // overlap as text, so their order doesn't change the result.
        filter = filter.Replace("STARBASE_SHIP_TYPE", AstroLords.Domain.ShipType.STARBASE.ToString());
        return filter;
    }

    /// <summary>
    /// With starbase support building adds virtual buffs to the starbase, to make possible
    /// to check a health and weapon in the filter.
    /// </summary>
    public override void Load()
    {
        // in case of default lookup, do as before
        if (!this._lookInBuildings)
        {
            // Without building lookup the inherited Load runs unchanged and none of the synthetic
            // buffs are built.
            base.Load();
            return;
        }

        this.ClearItems();
        this._buffTotalPercent = 0.0f;
        // Both totals start from zero on every run, and the label below prints them together, e.g.
        // a 5% total with 150 added reads "5% +150".
        this._buffTotalValue = 0;

        // calculate bonuses from constructions        
        var buffs = new List<Buff>();
        Dictionary<BuffConfig.MacrosPredicate, long> increments = new Dictionary<BuffConfig.MacrosPredicate, long>();
        int healthBaseGained, weaponsBaseGained;
        // The two out values become the additions of the health and weapon buffs built below.
        StarbaseStatisticView.GetStarbaseInitialParamsWithBuildingBuffs(out healthBaseGained, out weaponsBaseGained);
        CommandData creator = new CommandData();
        // ${BASE_ID} stays a macro in the predicate; the increments dictionary built just after
        // maps BASE_ID to the shown base id for this Buff.
        creator.SetString("predicate", "/BASE_ID/${BASE_ID}/LORD_ID/*/LORD_TYPE/STARBASE/SHIP_TYPE/*/HEALTH_LIMIT/");
        creator.SetInt("addition", healthBaseGained);
        BuffConfig bc = new BuffConfig(creator);
        increments = new Dictionary<BuffConfig.MacrosPredicate, long>();
        increments.Add(BuffConfig.MacrosPredicate.BASE_ID, BaseView2.ShownBase.Id);
        // The descriptor names the starbase itself as the source, so the row is attributed to the
        // starbase building.
        buffs.Add(new Buff(bc, increments,
            new BuildingDescriptor(
                BaseView2.ShownBase.Starbase.BuildingType, 
                BaseView2.ShownBase.Starbase.Level, 
                BaseView2.ShownBase.Starbase.Id
            )
        ));

        creator = new CommandData();
        // Same construction as the health buff, with WEAPON_LIMIT as the target and the weapon
        // gain as the addition.
        creator.SetString("predicate", "/BASE_ID/${BASE_ID}/LORD_ID/*/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_LIMIT/");
        creator.SetInt("addition", weaponsBaseGained);
        bc = new BuffConfig(creator);
        increments = new Dictionary<BuffConfig.MacrosPredicate, long>();
        increments.Add(BuffConfig.MacrosPredicate.BASE_ID, BaseView2.ShownBase.Id);
        buffs.Add(new Buff(bc, increments,
            new BuildingDescriptor(
                BaseView2.ShownBase.Starbase.BuildingType, 
                    BaseView2.ShownBase.Starbase.Level,
                    BaseView2.ShownBase.Starbase.Id
            )
        ));

        foreach (Buff StarbaseBuff in buffs)
        {
            ShowBuff(StarbaseBuff, buffs);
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

        // if a total label is set
        if (this._buffTotalLabel != null)
        {
            // then show a total percentage + value of a buff
            this._buffTotalLabel.text = string.Format("{0}% +{1}", this._buffTotalPercent.ToString(), this._buffTotalValue.ToString());
        }

        // mark a table to be repositioned
        if (this._tableRefresh != null)
        {
            this._tableRefresh.RepositionTable();
        }
    }
}
