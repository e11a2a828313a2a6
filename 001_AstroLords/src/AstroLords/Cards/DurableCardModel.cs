using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    /// <summary>
    /// A card whose time runs out only while it is in use (on a lord or a starbase): out of use it
    /// keeps its remaining duration, in use it keeps the server time at which it ends.
    /// </summary>
    public abstract class DurableCardModel : CardModel
    {
        private long _duration;
        private long _endTime;
        private bool _inUse;

        protected DurableCardModel(int id, string name, long duration, long endTime, bool inUse)
            : base(id, name)
        {
            _duration = duration;
            _endTime = endTime;
            _inUse = inUse;
        }

        /// <summary>"duration" is the remaining time in milliseconds; in use, it counts from now.</summary>
        protected DurableCardModel(CommandData data, bool inUse)
            : base(data)
        {
            _duration = data.GetLong("duration", 0);
            if (inUse)
            {
                SetInUse(AppGlobalVariables.ServerTick);
            }
        }

        public bool IsInUse
        {
            get { return _inUse; }
        }

        public override long Duration
        {
            get
            {
                if (!_inUse)
                {
                    return _duration;
                }
                long remaining = _endTime - AppGlobalVariables.ServerTick;
                return remaining > 0 ? remaining : 0;
            }
        }

        /// <summary>The server time at which the card runs out if it stays in use.</summary>
        public long EndTime
        {
            get { return _inUse ? _endTime : AppGlobalVariables.ServerTick + _duration; }
        }

        public string GetFormatedDelayTime
        {
            get { return Duration.ToDayHourMinutesSecondsString(3); }
        }

        public override bool CanBeEquipped
        {
            get { return true; }
        }

        protected override bool HasConfig
        {
            get { return true; }
        }

        public void SetInUse(long serverTick)
        {
            if (_inUse)
            {
                return;
            }
            _endTime = serverTick + _duration;
            _inUse = true;
        }

        public void SetNotInUse(long serverTick)
        {
            if (!_inUse)
            {
                return;
            }
            _duration = _endTime > serverTick ? _endTime - serverTick : 0;
            _inUse = false;
        }

        /// <summary>Lengthens the card by the time in milliseconds.</summary>
        protected void Prolong(long time)
        {
            if (_inUse)
            {
                _endTime += time;
            }
            else
            {
                _duration += time;
            }
        }
    }
}
