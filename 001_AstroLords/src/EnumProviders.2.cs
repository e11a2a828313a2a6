public enum RepeatsType
{
    SavedFromLast10,
    Saved
}
public struct SellLotInfo
{
    public ShopWeaponInfo ShopWeapontInfo;
    public EntityCategory LotType;
}
