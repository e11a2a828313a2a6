/*
 * A set of amounts (a price in several currencies) that the same buffs change, each amount on its
 * own and rounded to the nearest integer.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Buffs
{
    /// <summary>
    /// Each amount is buffed on its own with the same list of buffs. With +10% (multiplier 0.1), a
    /// price of 100 and 40 becomes 110 and 44. Value is computed anew on each read.
    /// </summary>
    public class BuffableDictionary : Observable, IBuffable
    {
        private readonly Dictionary<EntityType, int> _quantities;
        private readonly string _name;
        private readonly long _playerId;
        private readonly PredicatesCollection _predicates;

        public BuffableDictionary(Dictionary<EntityType, int> quantities, string name, long playerId, PredicatesCollection predicates)
        {
            // A copy, so later changes to the caller's dictionary do not alter the amounts.
            _quantities = new Dictionary<EntityType, int>(quantities);
            _name = Buff.TrimName(name);
            _playerId = playerId;
            _predicates = predicates ?? new PredicatesCollection();
            // Stays registered with BuffsController until Destroy is called.
            BuffsController.RegisterBuffable(playerId, this);
        }

        public EntityContainer OriginalValue
        {
            // Builds a new dictionary on each read, so callers cannot change the stored amounts.
            get { return new EntityContainer(new Dictionary<EntityType, int>(_quantities)); }
        }

        public EntityContainer Value
        {
            get
            {
                // Uses all of the player's buffs that apply, with no custom buffs.
                List<Buff> buffs = BuffableNumber.CalcAppliedBuffs(_name, _playerId, _predicates, false, new List<Buff>());
                var result = new Dictionary<EntityType, int>();
                foreach (KeyValuePair<EntityType, int> quantity in _quantities)
                {
                    // Mathf.RoundToInt sends .5 to the even integer, so 112.5 becomes 112.
                    result[quantity.Key] = Mathf.RoundToInt(BuffableNumber.Apply(quantity.Value, buffs));
                }
                return new EntityContainer(result);
            }
        }

        public void Destroy()
        {
            BuffsController.UnregisterBuffable(_playerId, this);
            ClearObservers();
        }

        void IBuffable.OnBuffsChanged()
        {
            // Notifies on every announcement, whether or not any amount changed.
            NotifyObservers();
        }
    }
}
