/*
 * Whether a starbase is on, and its switch to the other state: Begin starts it (ending at the
 * given server time), Accelerate moves its end earlier, Complete flips the state.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Observers;

namespace AstroLords.Base.Buildings
{
    /// <summary>
    /// Holds the on/off state and any switch under way. Every change notifies observers, and
    /// Enabled changes only in Complete or UpdateFrom.
    /// </summary>
    internal class StarbaseSwitch : Observable, IReadonlyStarbaseSwitch
    {
        private bool _enabled;
        private bool _switching;
        private bool _accelerated;
        private long _switchingStartTime;
        private long _switchingEndTime;

        public StarbaseSwitch(bool enabled, bool switching, bool accelerated, long switchingStartTime, long switchingEndTime)
        {
            _enabled = enabled;
            _switching = switching;
            _accelerated = accelerated;
            _switchingStartTime = switchingStartTime;
            _switchingEndTime = switchingEndTime;
        }

        public bool Enabled
        {
            get { return _enabled; }
        }

        public bool Switching
        {
            get { return _switching; }
        }

        public bool Accelerated
        {
            get { return _accelerated; }
        }

        public long SwitchingStartTime
        {
            get { return _switchingStartTime; }
        }

        public long SwitchingEndTime
        {
            get { return _switchingEndTime; }
        }

        public long SwitchingDuration
        {
            // The planned length of the switch. For example, start 1000 and end 61000 give 60000,
            // and a later Accelerate to 31000 shrinks it to 30000. Both times default to 0, which
            // gives 0.
            get { return _switchingEndTime - _switchingStartTime; }
        }

        public void Begin(long endTime)
        {
            // Starts from the current server tick and clears any earlier acceleration; Enabled
            // stays as it is until Complete.
            _switching = true;
            _accelerated = false;
            _switchingStartTime = AppGlobalVariables.ServerTick;
            _switchingEndTime = endTime;
            NotifyObservers();
        }

        public void Accelerate(long endTime)
        {
            // Only the end time moves, and the start is kept, so SwitchingDuration reflects the
            // shortened switch.
            _accelerated = true;
            _switchingEndTime = endTime;
            NotifyObservers();
        }

        public void Complete()
        {
            // Outside a switch the call is a no-op and sends no notification, so a second Complete
            // flips the state only once.
            if (!_switching)
            {
                return;
            }
            _switching = false;
            _accelerated = false;
            _enabled = !_enabled;
            NotifyObservers();
        }

        public StarbaseSwitch Clone()
        {
            // A new switch with the same values; this one's observers are not added to it.
            return new StarbaseSwitch(_enabled, _switching, _accelerated, _switchingStartTime, _switchingEndTime);
        }

        public void UpdateFrom(StarbaseSwitch other)
        {
            // Copies every value and always notifies, even when nothing changed.
            _enabled = other._enabled;
            _switching = other._switching;
            _accelerated = other._accelerated;
            _switchingStartTime = other._switchingStartTime;
            _switchingEndTime = other._switchingEndTime;
            NotifyObservers();
        }
    }
}
