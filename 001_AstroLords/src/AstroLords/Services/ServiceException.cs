/*
 * Wraps a command failure for service callers, and its ToString gives the text to show.
 */
using System;
using AstroLords.Commands;

namespace AstroLords.Services
{
    public sealed class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }

        public ServiceException(string message, CommandException innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Null when there is no inner exception or it is not a CommandException.
        /// </summary>
        public CommandException commandException
        {
            get { return InnerException as CommandException; }
        }

        public override string ToString()
        {
            // An ApplyCommandException gives its own ToString; otherwise the inner message, or the
            // full base text when that message is null or empty.
            if (InnerException is ApplyCommandException)
                return InnerException.ToString();

            string message = InnerException != null ? InnerException.Message : null;

            return string.IsNullOrEmpty(message) ? base.ToString() : message;
        }
    }
}
