/*
 * A timed status in a battle: its kind, the server time it ends at, and the Start, Update and
 * Stop steps its holder runs. It has ended once the battle clock reaches endTime.
 */
using Assets.Scripts.AstroLords.Config;

namespace Battle.Effects
{
    public abstract class Effect
    {
        public long endTime;

        protected Effect(EffectType effectType, long endTime)
        {
            EffectType = effectType;
            this.endTime = endTime;
        }

        public EffectType EffectType { get; private set; }

        public virtual bool Ended
        {
            get { return AppGlobalVariables.ServerTick >= endTime; }
        }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Stop()
        {
        }
    }
}
