/*
 * The step at which a buff acts on a value: the additions and multipliers of one step are summed
 * and applied together, First before Second before Third. The server sends the number or the name
 * (FIRST, SECOND, THIRD).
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
