/*
 * Lists, for the shown base, the weapon-production buffs each weapon plant has received, one row
 * per matching player buff, and shows their summed percentage. Load runs on every enable and
 * clears the rows. It walks the base's buildings and, for each of the four plant types, formats
 * the path template into a search Buff built with no increments and no source. It then tests that
 * Buff against every buff the shown player holds and spawns a row, naming the plant and the buff's
 * localized name, for each buff that contains it.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain.Account;
using AstroLords.Player;
using UnityEngine;

/// <summary>
/// Filtered weapon production buff panel.
/// 
/// This panel shows info about "Weapon production increase" for a current base. This panel
/// expects other buffs desriptors than an one for weapon production increase, and this panel will
/// filter out unneeded buffs and show only buffs, which are needed. Also it will show an info, which building
/// gave a needed buff and what is a percentage of that buff.
/// </summary>
public class FilteredWeaponProductionBuffPanel : FilteredPanel
{
    /// <summary>
    /// What is a total percentage of weapon production buff for a current
    /// base? Used by this panel to show a total "buff percentage"
    /// </summary>
    [HideInInspector]
    private float _buffTotalPercent;

    /// <summary>
    /// A label for showing a total production buff.
    /// </summary>
    [SerializeField]
    private UILabel _buffTotalLabel;

    /// <summary>
    /// Do we show a buff from paused buildings?
    /// </summary>
    [SerializeField]
    private bool _showPausedBuildings = true;

    /// <summary>
    /// A predicate for a filter, used to select right buffs.
    /// </summary>
    [SerializeField]
    private string _filterPredicate =
        "BASE_INDEX/{0}/BUILDING_INDEX/*/BUILDING_TYPE/{1}/PRODUCT_TYPE/*/CONSTRUCTION_SLOT/PERFORMANCE";

    /// <summary>
    /// An edior method, called after a monobehaviour has been enabled.
    /// </summary>
    private void OnEnable()
    {
        // Each enable triggers a full rebuild, so reopening the panel picks up buff changes made
        // since it was last shown.
        Load();
    }

    /// <summary>
    /// Actually loads this panel and filters out data.
    /// </summary>
    public override void Load()
    {
        // clear out all childs
        this.ClearItems();
        // Reset before the loop because the total is summed across all buildings; without it every
        // reload would add to the old total. For example, buffs of 10 and 5 from two plants end as
        // 15 and the label shows "15%".
        this._buffTotalPercent = 0;

        // Buildings come from the shown base, but the buffs come from the shown player as a whole;
        // the base index written into the template is how a match is narrowed to this base.
        foreach (IReadonlyBuildingModel building in BaseView2.ShownBase.Buildings)
        {
            // for all available buildings, we will create a config string, which will filter out
            // needed buffs. So first, create an empty string
            string predicate = string.Empty;

            // we will fill a string with a conent, on based on a building type
            switch (building.BuildingType)
            {
                // for rocket plant, it will be a hell
                case EntityType.RocketPlant:
                    // Each plant type is paired with exactly one weapon type name, which is passed
                    // as a further argument when the template is formatted.
                    predicate = Entity.EntityTypeToName(EntityType.Hell);
                    break;

                // for laser plant, it will be a momental laser
                case EntityType.LaserPlant:
                    predicate = Entity.EntityTypeToName(EntityType.MomentalLaser);
                    break;

                // for desintegrator - shield
                case EntityType.Desintegrator:
                    predicate = Entity.EntityTypeToName(EntityType.Shield);
                    break;

                // for bomber - bombard
                case EntityType.BomberPlant:
                    predicate = Entity.EntityTypeToName(EntityType.Bomber);
                    break;

                // for all other buildings continue - we have nothing to do with them here
                default:
                    // A continue inside the switch moves on to the next building, so any building
                    // other than the four plants produces no rows and adds nothing to the total.
                    continue;
            }

            // prepare a predicate
            string fullPredicate = string.Format(this._filterPredicate, BaseView2.ShownBase.Index,
                Entity.EntityTypeToName(building.BuildingType), predicate);

            // now build a buff configuration
            BuffConfig buffConfig = new BuffConfig(fullPredicate);

            // as long as we need only a "macroses" of the buff configuration,  we will build it without
            // any increments and a buff itself.
            Buff buff = new Buff(buffConfig, new Dictionary<BuffConfig.MacrosPredicate, long>(), null);     

            // for all shown player buffs
            foreach (Buff playerBuff in BaseView2.ShownPlayer.Buffs.GetBuffs())
            {
                // now check, is current buff is our "search buff"?
                // needed building has been found, and now we will find which
                // buffs are gave as a performance in this building.
                bool isBuffOfNeededType = buff.IsSubsetOf(playerBuff);
                
                // yes it was found!
                if (isBuffOfNeededType)
                {
                    // add a percentage of the buff to the total lot
                    this._buffTotalPercent += playerBuff.Config.GetFloatBuffValue;

                    // get a building name
                    string entityName = AstroLordsLocalization.getValue(playerBuff.Descriptor.localizedName);

                    // name there - buildingName - buffName
                    // let's create a panel - building, held a buff
                    SpawnPanel(
                        new BuildingDescriptor(building.BuildingType, building.Level, building.Id),
                        entityName, 
                        null,
                        playerBuff.Config.GetBuffValue);
                }
            }
        }

        // resource table
        if (this.gameObject.GetComponent<UIGrid>() != null)
        {
            // Grid and table are checked independently; if both components are present, both are
            // flagged to reposition on their next update.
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
            // then show a total percentage of a buff
            this._buffTotalLabel.text = string.Format("{0}%", this._buffTotalPercent.ToString());
        }

        // mark a table to be repositioned
        if (this._tableRefresh != null)
        {
            // Runs last, after every row is spawned and the grid or table flags are set, so the
            // enclosing table lays out the final set of rows.
            this._tableRefresh.RepositionTable();
        }
    }
}
