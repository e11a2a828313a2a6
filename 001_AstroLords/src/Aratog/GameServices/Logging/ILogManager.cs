using System;

namespace Aratog.GameServices.Logging
{
    /// <summary>
    /// Gives the logger for a type.
    /// </summary>
    public interface ILogManager
    {
        ILogger GetLogger(Type type);
    }
}
