/*
 * The research points buffs of one base, gathered for the science overview: the base and the buffs
 * that act on its research points generation.
 */
using System.Collections.Generic;
using AstroLords.Domain.Base;

namespace AstroLords.Domain
{
    public class SortedBuffsContainer
    {
        public readonly BaseInfo baseInfo;
        public readonly List<BuffsContainer> buffs = new List<BuffsContainer>();

        public SortedBuffsContainer(BaseInfo baseInfo)
        {
            this.baseInfo = baseInfo;
        }

        public void AddBuff(BuffsContainer buff)
        {
            buffs.Add(buff);
        }
    }
}
