/*
 * A button that opens the energy info popup, the shells info popup, or both, depending on its
 * serialized flags, in place of the base class's popup by path.
 */
using UnityEngine;

public class InfoPopupButton : PopupButton
{
    [SerializeField] private bool _energy;
    [SerializeField] private bool _shells;
    [SerializeField] private bool _showCountOnBase = true;

    protected override void OnClick()
    {
        if (_energy)
        {
            InfoPopups.ShowEnergy(_showCountOnBase);
        }
        if (_shells)
        {
            InfoPopups.ShowShell(_showCountOnBase);
        }
    }
}
