/*
 * Lists the buffs of the shown player that fall under the panel's filter, one row per source
 * (values from the same source share its row), with the summed percentage and addition in the
 * total label. The filter is a buff predicate; its "${BASE_ID}" and "${BASE_INDEX}" macros are
 * set to the shown base. With _lookInBuildings only buffs that buildings give are listed.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain.Account;
using AstroLords.Player;
using UnityEngine;

public class FilteredBuffsPanel : FilteredPanel
{
    [SerializeField]
    protected string _filter = string.Empty;

    [SerializeField]
    protected bool _lookInBuildings;

    [SerializeField]
    protected UILabel _buffTotalLabel;

    protected float _buffTotalPercent;
    protected int _buffTotalValue;

    protected virtual void OnEnable()
    {
        Load();
    }

    public void UpdateView()
    {
        Load();
    }

    protected virtual string ConvertFilter(string filter)
    {
        return filter
            .Replace("${BASE_ID}", BaseView2.ShownBase.Id.ToString())
            .Replace("${BASE_INDEX}", BaseView2.ShownBase.Index.ToString());
    }

    public override void Load()
    {
        ClearItems();
        _buffTotalPercent = 0f;
        _buffTotalValue = 0;

        var search = new Buff(new BuffConfig(ConvertFilter(_filter)), new Dictionary<BuffConfig.MacrosPredicate, long>(), null);
        var buffs = new List<Buff>();
        foreach (Buff playerBuff in BaseView2.ShownPlayer.Buffs.GetBuffs())
        {
            if (_lookInBuildings && !(playerBuff.Descriptor is BuildingDescriptor))
            {
                continue;
            }
            if (search.IsSubsetOf(playerBuff))
            {
                buffs.Add(playerBuff);
            }
        }
        foreach (Buff buff in buffs)
        {
            ShowBuff(buff, buffs);
        }

        UIGrid grid = GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.repositionNow = true;
        }
        UITable table = GetComponent<UITable>();
        if (table != null)
        {
            table.repositionNow = true;
        }
        if (_buffTotalLabel != null)
        {
            _buffTotalLabel.text = string.Format("{0}% +{1}", _buffTotalPercent, _buffTotalValue);
        }
        if (_tableRefresh != null)
        {
            _tableRefresh.RepositionTable();
        }
    }

    /// <summary>
    /// Adds the buff to the totals and shows it: in the row of an earlier buff of the list from the
    /// same source, or in a new row.
    /// </summary>
    protected void ShowBuff(Buff buff, List<Buff> buffs)
    {
        _buffTotalPercent += buff.Config.Multiplier * 100f;
        _buffTotalValue += Mathf.RoundToInt(buff.Config.Addition);

        int index = buffs.IndexOf(buff);
        for (int i = 0; i < index; i++)
        {
            if (buff.Descriptor == null || !buff.Descriptor.Equals(buffs[i].Descriptor))
            {
                continue;
            }
            foreach (BuildingBuffView row in Items)
            {
                if (buff.Descriptor.Equals(row.Descriptor))
                {
                    row.AddBuffInfo(buff.Descriptor, buff.Config.GetBuffValue, null, null);
                    return;
                }
            }
        }

        string description = buff.Descriptor != null ? buff.Descriptor.localizedName : buff.Config.LocalizedTitle;
        SpawnPanel(buff.Descriptor, description, null, buff.Config.GetBuffValue);
    }
}
