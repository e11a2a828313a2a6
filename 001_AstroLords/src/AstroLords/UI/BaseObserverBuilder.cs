/*
 * Generic MonoBehaviour base that ties a view to one Observable model. InitWithModel stores the
 * model and registers the component as its observer. Notifications that arrive through the untyped
 * UpdateData are cast to T and kept as observedData.
 */
using UnityEngine;
using AstroLords.Observers;

namespace AstroLords.UI
{
    public class BaseObserverBuilder<T> : MonoBehaviour, IObserver where T : Observable
    {
        protected T model { get; private set; }

        protected T observedData { get; set; }

        public virtual void InitWithModel(T model)
        {
            this.model = model;

            model.AddObserver(this);
        }

        public virtual void Dealloc()
        {
        }

        void Start()
        {
            RegisterEventHandlers();
        }

        /// <summary>
        /// Unity calls this on destruction. Observer removal runs before Dealloc, so subclasses
        /// release their resources only after notifications have stopped.
        /// </summary>
        void OnDestroy()
        {
            UnregisterEventHandlers();
            Dealloc();
        }

        protected virtual void RegisterEventHandlers()
        {
        }

        protected virtual void UnregisterEventHandlers()
        {
            if (model != null)
            {
                model.RemoveObserver(this);
            }
        }

        public void UpdateData(IObservable data)
        {
            UpdateData((T)data);
        }

        protected virtual void UpdateData(T data)
        {
            observedData = data;
        }
    }
}
