/*
 * The step in which a buff applies to a value: additions first, then the second-order multipliers,
 * then the third-order ones. Data names it by number or as FIRST/SECOND/THIRD.
 */
namespace AstroLords.Buffs
{
    public enum BuffApplyOrder
    {
        First = 1,
        Second = 2,
        Third = 3
    }
}
