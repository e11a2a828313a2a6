/*
 * Exception for a failed command that can also carry the raw reply data and the command that
 * produced it.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
    public class CommandException : Exception
    {
        public readonly CommandData data;
        private readonly Command _command;

        public CommandException() : base() { }

        public CommandException(string message) : base(message) { }

        public CommandException(string message, System.Exception exception) : base(message, exception) { }
 
        public CommandException(string message, CommandData data, Command command) : base(message)
        {
            this.data = data;
            _command = command;
        }

        public CommandException(string message, System.Exception exception, CommandData data, Command command) : base(message, exception)
        {
            this.data = data;
            _command = command;
        }
        /// <summary>
        /// Returns null when no command was stored or when the stored command is not a T.
        /// </summary>
        public T getCommand<T>() where T : Command { return _command == null ? null : _command as T; }

        /// <summary>
        /// Prefers the inner exception's message: a wrapped error with message "timeout" prints
        /// just "timeout", while a missing inner exception or an empty inner message falls back to
        /// the full base text.
        /// </summary>
        public override string ToString()
        {
            string innerMessage = this.InnerException == null ? null : this.InnerException.Message;
            if (!string.IsNullOrEmpty(innerMessage))
                return innerMessage;

            return base.ToString();
        }
    }
}
