/*
 * Shows one statistics category: a localized title, a table with one buff slot per StatBuffInfo,
 * and a button whose toggle item the parent controller registers.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

public class ProfileCategorySlot : MonoBehaviour
{
    [SerializeField] private UITable _table;
    [SerializeField] private ProfileStatisticsBuffSlot _slotprefab;
    [SerializeField] private UIButtonMessage _btn;
    [SerializeField] private UILabel _categoryName;

    public void Build(StatInfo statInfo, GameObject parent)
    {
        CreateElements(statInfo.buffs);
        // The button sends its messages to the given parent, the table object that
        // GeneralStatisticsController passes in.
        _btn.target = parent;
        // The title key is built from the config name, e.g. name N gives statistics_N_title.
        _categoryName.text = AstroLordsLocalization.getFormat("statistics_{0}_title", statInfo.config.name);
    }

    private void CreateElements(List<StatBuffInfo> buffs)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            ProfileStatisticsBuffSlot slot = NGUITools.AddChild(_table.gameObject, _slotprefab.gameObject, false).GetComponent<ProfileStatisticsBuffSlot>();
            slot.Build(buffs[i]);
        }
        _table.Reposition();
    }

    private void ClearTable()
    {
        for (int i = 0; i < _table.gameObject.transform.GetChildCount(); i++)
        {
            Destroy(_table.gameObject.transform.GetChild(i).gameObject);
        }
        _table.Reposition();
    }

    public ProfileToggleItem ToggleItem
    {
        get
        {
            // Looked up again on every access; null if the button's object has no
            // ProfileToggleItem.
            return _btn.GetComponent<ProfileToggleItem>();
        }
    }
}
