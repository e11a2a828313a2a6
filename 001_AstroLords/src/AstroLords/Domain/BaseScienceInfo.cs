/*
 * What a science and a queued study of it share for display: the science's name, a level and the
 * science's last level.
 */
using System;

namespace AstroLords.Domain
{
    [Serializable]
    public abstract class BaseScienceInfo
    {
        public string name { get; protected set; }

        public int level { get; set; }

        public abstract int maxLevel { get; }

        public string getName
        {
            get { return name; }
        }
    }
}
