/*
 * Shows one statistics buff with its value, icon and localized description, and lists each linked
 * buff beneath it as a value/title pair.
 */
using AstroLords.Domain;
using UnityEngine;

public class ProfileStatisticsBuffSlot : MonoBehaviour
{
    [SerializeField]
    private ProfileStatBuffPair _slotprefab;

    [SerializeField]
    private UITable _table;

    [SerializeField] private UILabel _buffValue;
    [SerializeField] private UILabel _buffName;
    [SerializeField] private UISlicedSprite _icon;

    public void Build(StatBuffInfo buffInfo)
    {

        _buffValue.text = buffInfo.getBuffValue;
        _icon.spriteName = buffInfo.statisticsCategoryPicture;
        // The description key comes from the buff name, e.g. N gives predicate_N_description.
        _buffName.text = AstroLordsLocalization.getFormat("predicate_{0}_description", buffInfo.name);

        for (int i = 0; i < buffInfo.links.Count; i++)
        {
            var slot = NGUITools.AddChild(_table.gameObject, _slotprefab.gameObject, false).GetComponent<ProfileStatBuffPair>();
            slot.Build(buffInfo.links[i].getBuffValue, buffInfo.links[i].getTitle);
        }
        _table.Reposition();
        // After its own table is laid out, asks ancestors to reposition as well, since this slot
        // grew; nothing fails if no ancestor handles it.
        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
    }
}
