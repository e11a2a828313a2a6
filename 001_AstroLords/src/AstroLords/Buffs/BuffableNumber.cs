/*
 * A number that the buffs of a player change: an initial value, the name of the value and the
 * predicates it is bound to. Its buffs are the player's buffs that apply to it (or, after
 * SetUseOnlyCustomBuffs(true), only the custom ones) plus the custom buffs given to it. Step by
 * step in apply order, the additions of a step are added and the value is then multiplied by one
 * plus the step's multipliers: 100 with +50 (First) and +10% (Second) gives 165. Observers hear
 * when the value changes; Destroy stops it following the player's buffs.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Player;

namespace AstroLords.Buffs
{
    public abstract class BuffableNumber : Observable, IBuffable
    {
        private readonly string _name;
        private readonly long _playerId;
        private readonly PredicatesCollection _predicates;
        private readonly List<Buff> _customBuffs = new List<Buff>();
        private float _initialValue;
        private bool _useOnlyCustomBuffs;
        private float _shownValue;

        protected BuffableNumber(float initialValue, string name, long playerId, PredicatesCollection predicates)
        {
            _initialValue = initialValue;
            _name = Buff.TrimName(name);
            _playerId = playerId;
            _predicates = predicates ?? new PredicatesCollection();
            _shownValue = FloatValue;
            BuffsController.RegisterBuffable(playerId, this);
        }

        public string Name
        {
            get { return _name; }
        }

        public long PlayerId
        {
            get { return _playerId; }
        }

        public PredicatesCollection Predicates
        {
            get { return _predicates; }
        }

        public float OriginalFloatValue
        {
            get { return _initialValue; }
        }

        public long OriginalLongValue
        {
            get { return (long)Math.Round(_initialValue); }
        }

        public float FloatValue
        {
            get { return Apply(_initialValue, CalcAppliedBuffs()); }
        }

        public long LongValue
        {
            get { return (long)Math.Round(FloatValue); }
        }

        public void UpdateInitialValue(float initialValue, bool notify)
        {
            _initialValue = initialValue;
            if (notify)
            {
                ((IBuffable)this).OnBuffsChanged();
            }
            else
            {
                _shownValue = FloatValue;
            }
        }

        public void SetUseOnlyCustomBuffs(bool useOnlyCustomBuffs)
        {
            _useOnlyCustomBuffs = useOnlyCustomBuffs;
            ((IBuffable)this).OnBuffsChanged();
        }

        public void AddCustomBuffs(IEnumerable<Buff> buffs)
        {
            _customBuffs.AddRange(buffs);
            ((IBuffable)this).OnBuffsChanged();
        }

        /// <summary>
        /// The buffs that act on the value now, the player's first and then the custom ones.
        /// </summary>
        public List<Buff> CalcAppliedBuffs()
        {
            return CalcAppliedBuffs(_name, _playerId, _predicates, _useOnlyCustomBuffs, _customBuffs);
        }

        public void Destroy()
        {
            BuffsController.UnregisterBuffable(_playerId, this);
            ClearObservers();
        }

        void IBuffable.OnBuffsChanged()
        {
            float value = FloatValue;
            if (value != _shownValue)
            {
                _shownValue = value;
                NotifyObservers();
            }
        }

        internal static List<Buff> CalcAppliedBuffs(string name, long playerId, PredicatesCollection predicates,
            bool useOnlyCustomBuffs, List<Buff> customBuffs)
        {
            var result = new List<Buff>();
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (!useOnlyCustomBuffs && player != null && player.Buffs != null)
            {
                foreach (Buff buff in player.Buffs.GetBuffs())
                {
                    if (buff.AppliesTo(name, predicates))
                    {
                        result.Add(buff);
                    }
                }
            }
            foreach (Buff buff in customBuffs)
            {
                if (buff.AppliesTo(name, predicates))
                {
                    result.Add(buff);
                }
            }
            return result;
        }

        internal static float Apply(float initialValue, List<Buff> buffs)
        {
            var orders = new SortedDictionary<int, float[]>();
            foreach (Buff buff in buffs)
            {
                float[] sums;
                if (!orders.TryGetValue((int)buff.Config.Order, out sums))
                {
                    sums = new float[2];
                    orders.Add((int)buff.Config.Order, sums);
                }
                sums[0] += buff.Config.Addition;
                sums[1] += buff.Config.Multiplier;
            }
            float value = initialValue;
            foreach (float[] sums in orders.Values)
            {
                value = (value + sums[0]) * (1f + sums[1]);
            }
            return value;
        }
    }
}
