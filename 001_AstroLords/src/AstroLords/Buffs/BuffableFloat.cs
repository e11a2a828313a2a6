/*
 * A fractional number that buffs change (a tax, a rate, a repair speed).
 */
namespace AstroLords.Buffs
{
    public class BuffableFloat : BuffableNumber
    {
        public BuffableFloat(float initialValue, string name, long playerId, PredicatesCollection predicates)
            : base(initialValue, name, playerId, predicates)
        {
        }

        public float Value
        {
            get { return FloatValue; }
        }
    }
}
