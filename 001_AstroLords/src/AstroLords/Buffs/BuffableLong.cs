/*
 * A long number that buffs change, rounded to the nearest integer.
 */
namespace AstroLords.Buffs
{
    public class BuffableLong : BuffableNumber
    {
        public BuffableLong(long initialValue, string name, long playerId, PredicatesCollection predicates)
            : base(initialValue, name, playerId, predicates)
        {
        }

        public long Value
        {
            get { return LongValue; }
        }
    }
}
