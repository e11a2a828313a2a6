/// <summary>
/// A weapon slot button was tapped, or a drag on it ended; the arguments hold the aim, if any.
/// </summary>
public delegate void OnWeaponSlotButton(BaseWeaponSlotButton sender, WeaponSlotButtonEventArgs e);
