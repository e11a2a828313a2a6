/*
 * Keeps the player's current buffs in a list and notifies observers after every change. Only the
 * explicit IBuffsModelControllable members change the list, so a caller needs a reference typed as
 * that interface. Everyone else reads through the public getters and the sum helpers. Update
 * rebuilds the whole list between StartBatchChange and EndBatchChange.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords;
using AstroLords.Domain.Account;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Buffs
{
	public class BuffsModel : Observable, IBuffsModelControllable
    {
        private List<Buff> _buffs;

        public BuffsModel()
		{
            _buffs = new List<Buff>();
		}

        #region Modify
        void IBuffsModelControllable.AddBuff(Buff buff)
        {
            _buffs.Add(buff);
            NotifyObservers();
        }

        /// <summary>
        /// Looks up the stored instance equal to the given buff and removes that one. Only the
        /// first match goes. When nothing matches, the method returns without notifying.
        /// </summary>
        void IBuffsModelControllable.RemoveBuff(Buff buff)
        {
            Buff internalBuff = null;
            foreach (var b in _buffs)
            {
                if (b.Equals(buff))
                {
                    internalBuff = b;
                    break;
                }
            }
            if (internalBuff == null)
            {
                return;
            }
            _buffs.Remove(internalBuff);
            NotifyObservers();
        }

        /// <summary>
        /// List indexing throws ArgumentOutOfRangeException when the index is outside 0..Count-1.
        /// </summary>
        void IBuffsModelControllable.RemoveBuffAt(int ind)
        {
            var buff = _buffs[ind];
            _buffs.RemoveAt(ind);
            NotifyObservers();
        }

        void IBuffsModelControllable.Clear()
        {
            _buffs.Clear();
            NotifyObservers();
        }

	    void IBuffsModelControllable.Update(ArrayList buffsData)
	    {
	        StartBatchChange();
            // The explicit interface members can only be called through an interface-typed
            // reference, so the model casts itself.
            IBuffsModelControllable ctr = this;

	        ctr.Clear();

            // Every element is cast to CommandData, so any other element type throws
            // InvalidCastException.
            foreach (CommandData buffData in buffsData)
            {
                BuffsContainer c = new BuffsContainer(buffData, false);
                ctr.AddBuff(new Buff(buffData));
            }
            EndBatchChange();
        }
        #endregion

        #region Get
	    public int BuffsCount
	    {
	        get { return _buffs.Count; }
	    }

        public Buff GetBuff(int ind)
	    {
	        return _buffs[ind];
	    }

		/// <summary>
		/// Returns the internal list itself, not a copy.
		/// </summary>
		public IEnumerable<Buff> GetBuffs()
        {
            return _buffs;
        }

		public void LogAllBuffs()
		{

		}

        /// <summary>
        /// Each stored buff that the filter IsSubsetOf adds the filter's own Config.Multiplier, not
        /// the stored buff's. With a filter multiplier of 0.1 and three matching buffs the result
        /// is 0.3. An empty model gives 0.
        /// </summary>
        public float GetMultipliersSumm(Buff buffFilter)
		{
			float res = 0f;
			foreach (var buff in _buffs)
			{
				if (buffFilter.IsSubsetOf(buff))
				{
					res += buffFilter.Config.Multiplier;
				}
			}
			return res;
		}

        /// <summary>
        /// Same matching as GetMultipliersSumm, summing the filter's Config.Addition once per
        /// matching buff.
        /// </summary>
        public float GetAdditionsSumm(Buff buffFilter)
		{
			float res = 0f;
			foreach (var buff in _buffs)
			{
				if (buffFilter.IsSubsetOf(buff))
				{
					res += buffFilter.Config.Addition;
				}
			}
			return res;
		}


		public Buff GetBuffAt(int ind)
        {
            return _buffs[ind];
        }

        public int BuffCount
        {
            get { return _buffs.Count; }
        }
        #endregion

        #region virtual

        public override void ClearObservers()
        {
            Debug.Log("Hi");
            base.ClearObservers();
        }

        #endregion
    }
}
