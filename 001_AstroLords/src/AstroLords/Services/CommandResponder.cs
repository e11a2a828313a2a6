/*
 * Responder that casts the finished command to T and passes it to a typed callback. Faults go to
 * UIResponder.onFault, or to the given fault handler when one is supplied.
 */
using AstroLords.Commands;

namespace AstroLords.Services
{
    public class CommandResponder<T> : UIResponder<Command> where T : Command
    {
        private readonly ResponderCommandResultHandler<T> _commandResultHandler;

        public CommandResponder(ResponderCommandResultHandler<T> commandResultHandler)
        {
            _commandResultHandler = commandResultHandler;
        }

        public CommandResponder(ResponderCommandResultHandler<T> commandResultHandler, ResponderFaultHandler faultHandler) : base(faultHandler)
        {
            _commandResultHandler = commandResultHandler;
        }

        protected override void onCommandResult(Command command)
        {
            base.onCommandResult(command);
            // An explicit cast, so it throws InvalidCastException when the command is not a T.
            _commandResultHandler((T)command);
        }
    }
}
