/*
 * A hangar slot that holds a weapon: a ship's weapon slot or a storage slot.
 */
public interface IHangarSlot
{
    HangarWeapon weapon { get; }

    void UpdateWidgets();

    void Lock(bool locked);
}
