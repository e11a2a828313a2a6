/*
 * A whole number that buffs change, rounded to the nearest integer.
 */
using UnityEngine;

namespace AstroLords.Buffs
{
    public class BuffableInt : BuffableNumber
    {
        public BuffableInt(int initialValue, string name, long playerId, PredicatesCollection predicates)
            : base(initialValue, name, playerId, predicates)
        {
        }

        public int Value
        {
            get { return Mathf.RoundToInt(FloatValue); }
        }
    }
}
