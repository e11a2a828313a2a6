using Aratog.GameServices.Common;

namespace Aratog.GameServices.Contextual
{
    /// <summary>
    /// A global context whose services a subclass registers when it is initialized; unloading
    /// forgets them.
    /// </summary>
    public abstract class GlobalContextBase : IGlobalContext
    {
        private readonly SimpleIocContainer _container;

        protected GlobalContextBase(SimpleIocContainer container)
        {
            _container = container;
        }

        public void Init()
        {
            InternalInit();
        }

        public void Unload()
        {
            InternalUnload();
            _container.Clear();
        }

        protected void Set<T>(T service)
        {
            _container.Set(service);
        }

        protected abstract void InternalInit();

        protected abstract void InternalUnload();
    }
}
