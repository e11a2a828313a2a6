/*
 * Keeps a list of observers and tells each of them, in the order they were added, when
 * NotifyObservers is called. Between StartBatchChange and EndBatchChange (which may nest) the
 * notices are held back, and one is sent when the outermost batch ends if any was held back.
 */
using System.Collections.Generic;

namespace AstroLords.Observers
{
    public class Observable : IObservable
    {
        private readonly List<IObserver> _observers = new List<IObserver>();
        private int _batchDepth;
        private bool _hasHeldNotice;

        public void AddObserver(IObserver observer)
        {
            if (observer != null && !_observers.Contains(observer))
            {
                _observers.Add(observer);
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            _observers.Remove(observer);
        }

        public virtual void ClearObservers()
        {
            _observers.Clear();
        }

        public void StartBatchChange()
        {
            ++_batchDepth;
        }

        public void EndBatchChange()
        {
            if (_batchDepth == 0 || --_batchDepth > 0)
            {
                return;
            }

            EndBatchChangeVirtual();
            if (_hasHeldNotice)
            {
                NotifyObservers();
            }
        }

        public void NotifyObservers()
        {
            if (_batchDepth > 0)
            {
                _hasHeldNotice = true;
                return;
            }

            _hasHeldNotice = false;
            foreach (IObserver observer in _observers.ToArray())
            {
                // An observer removed by an earlier one during this notice is skipped.
                if (_observers.Contains(observer))
                {
                    observer.UpdateData(this);
                }
            }
        }

        // Called when the outermost batch ends, before the held-back notice is sent.
        protected virtual void EndBatchChangeVirtual()
        {
        }
    }
}
