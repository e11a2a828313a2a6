using Aratog.GameServices.Logging;

namespace Aratog.GameServices.Contextual
{
    /// <summary>
    /// What all contexts share: the log manager.
    /// </summary>
    public static class GlobalContextManager
    {
        public static ILogManager LogManager { get; private set; }

        public static void SetLogManager<T>(T logManager) where T : ILogManager
        {
            LogManager = logManager;
        }
    }
}
