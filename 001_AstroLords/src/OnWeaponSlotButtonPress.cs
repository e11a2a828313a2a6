/// <summary>
/// A weapon slot button was pressed.
/// </summary>
public delegate void OnWeaponSlotButtonPress(BaseWeaponSlotButton sender);
