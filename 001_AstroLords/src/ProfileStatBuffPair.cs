/*
 * Shows a value and a title in two labels, set as given without any localization.
 */
using UnityEngine;

public class ProfileStatBuffPair : MonoBehaviour
{
    [SerializeField] private UILabel _value;
    [SerializeField] private UILabel _name;

    public void Build(string getBuffValue, string getTitle)
    {
        _value.text = getBuffValue;
        _name.text = getTitle;
    }
}
