/*
 * Holds a stat category row's title label and the table for its rows.
 */
using UnityEngine;

public class StarBaseStatisticsCategoryItemUI : MonoBehaviour
{
    public UILabel Title;
    public ExtendedUITable Table;
}
