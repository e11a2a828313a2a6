public enum RepeatsType
{
    Last,
    Saved
}
public struct SellLotInfo
{
    public ShopWeaponInfo ShopWeapontInfo;
    public EntityCategory LotType;
}
