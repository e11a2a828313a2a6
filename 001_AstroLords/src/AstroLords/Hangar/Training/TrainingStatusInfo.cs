/*
 * A lord's training: it started at StartTime (server ms) for a number of intervals of the
 * training config and ends once they have passed. Data: {"startTime", "quantity"} (the number of
 * intervals, as the start request sends it). Observers hear when it is finished.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;

namespace AstroLords.Hangar.Training
{
    public class TrainingStatusInfo : Observable
    {
        public readonly long LordId;
        private bool _finished;

        public TrainingStatusInfo(CommandData data, long lordId)
            : this(lordId, data.GetInt("quantity"), data.GetLong("startTime"))
        {
        }

        public TrainingStatusInfo(long lordId, int intervalsCount, long startTime)
        {
            LordId = lordId;
            IntervalsCount = intervalsCount;
            StartTime = startTime;
        }

        public int IntervalsCount { get; private set; }

        public long StartTime { get; private set; }

        public long EndTime
        {
            get { return StartTime + IntervalsCount * ConfigLordExperience.Training.interval; }
        }

        public bool IsFinished
        {
            get { return _finished || AppGlobalVariables.ServerTick >= EndTime; }
        }

        /// <summary>
        /// The part of the training passed, from 0 to 1.
        /// </summary>
        public float TrainingProgress
        {
            get
            {
                long duration = EndTime - StartTime;
                if (duration <= 0)
                {
                    return 1f;
                }
                float progress = (float)(AppGlobalVariables.ServerTick - StartTime) / duration;
                return progress < 0f ? 0f : progress > 1f ? 1f : progress;
            }
        }

        public string LocalizedTimeLeft
        {
            get
            {
                long left = EndTime - AppGlobalVariables.ServerTick;
                return (left > 0 ? left : 0L).ToDayHourMinutesSecondsString(3);
            }
        }

        /// <summary>
        /// The deuterium given back when the training is cancelled: the price paid times the
        /// config's payback factor.
        /// </summary>
        public int CancelPayback
        {
            get
            {
                TrainingConfig config = ConfigLordExperience.Training;
                return (int)(config.PricePerInterval * IntervalsCount * config.CancelPaybackFactor);
            }
        }

        /// <summary>
        /// The experience the training gives the lord at its level.
        /// </summary>
        public int GetTargetExp()
        {
            LordInfo lord = PlayerModel.CurrPlayer != null ? PlayerModel.CurrPlayer.GetGeneralById(LordId, false) : null;
            return ConfigLordExperience.Training.GetTrainingExp(lord != null ? lord.level : 0, IntervalsCount);
        }

        public void Finish()
        {
            _finished = true;
            NotifyObservers();
        }

        public TrainingStatusInfo Clone()
        {
            return new TrainingStatusInfo(LordId, IntervalsCount, StartTime) { _finished = _finished };
        }
    }
}
