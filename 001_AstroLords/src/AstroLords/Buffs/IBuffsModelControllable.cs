/*
 * A mutable buff list: add, remove by value or by index, read by index, count, clear, batch
 * bracketing and bulk update from an ArrayList.
 */
using System.Collections;
using System.Collections.Generic;

namespace AstroLords.Buffs
{
	public interface IBuffsModelControllable
	{
		void AddBuff(Buff buff);

		void RemoveBuff(Buff buf);

		void RemoveBuffAt(int ind);

		Buff GetBuffAt(int ind);

		int BuffCount
		{
			get;
		}

		void Clear();

		void StartBatchChange();

		void EndBatchChange();

		void Update(ArrayList buffsData);

		IEnumerable<Buff> GetBuffs();
	}
}
