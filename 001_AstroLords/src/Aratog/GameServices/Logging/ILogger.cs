using System;

namespace Aratog.GameServices.Logging
{
    /// <summary>
    /// Writes log messages; a message is built only when it is written.
    /// </summary>
    public interface ILogger
    {
        void Warning(Func<string> buildMessageHandler);

        void Info(Func<string> buildMessageHandler);

        void Debug(Func<string> buildMessageHandler);

        void Error(Func<string> buildMessageHandler);

        void Error(Func<string> buildMessageHandler, Exception exception);
    }
}
