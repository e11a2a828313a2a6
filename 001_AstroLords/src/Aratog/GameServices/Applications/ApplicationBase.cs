using Aratog.GameServices.Contextual;

namespace Aratog.GameServices.Applications
{
    /// <summary>
    /// An application's life: Start makes its global context, initializes it, then runs the
    /// subclass's start; Stop runs the subclass's stop and unloads the context. Starting a started
    /// application or stopping a stopped one does nothing.
    /// </summary>
    public abstract class ApplicationBase
    {
        private IGlobalContext _context;

        public void Start(params object[] args)
        {
            if (_context != null)
            {
                return;
            }
            _context = CreateContext();
            _context.Init();
            InternalStart(args);
        }

        public void Stop()
        {
            if (_context == null)
            {
                return;
            }
            InternalStop();
            _context.Unload();
            _context = null;
        }

        protected abstract IGlobalContext CreateContext();

        protected abstract void InternalStart(params object[] args);

        protected abstract void InternalStop();
    }
}
