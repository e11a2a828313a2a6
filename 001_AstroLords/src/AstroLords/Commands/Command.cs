/*
 * Base for request/response commands. Each instance gets a fresh GUID message id and its own async
 * token, and builds its request through PrepareRequest. The command is sent via CommandProcessor,
 * which later hands it the matching reply in OnCommandResult or a transport error in
 * OnCommandFail. Subclasses shape the request in DoPrepareRequest and the response object in
 * DoProcessResponse. The static Execute helpers send the command and return its token so callers
 * can attach responders.
 */
using System;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using AstroLords.Services;

namespace AstroLords.Commands
{
    public class Command : ICommandHandler
    {
        private readonly CommandAsyncToken _asyncToken;
        protected int _commandId;
        private readonly string _messageId;
        /// <summary>
        /// When true, OnCommandResult builds and fires a response even if the reply's "success"
        /// flag is false.
        /// </summary>
        private readonly bool _alwaysFireResponse;

        public Command() : this(0, false)
        {
        }

        public Command(int commandId, bool alwaysFireResponse = false)
        {
            _alwaysFireResponse = alwaysFireResponse;
            _commandId = commandId;
            // CommandProcessor uses this GUID as the key that matches the server's reply to this
            // instance, so it stays fixed for the command's lifetime.
            _messageId = Guid.NewGuid().ToString();
            _asyncToken = new CommandAsyncToken();
        }

        public ServerCommand CurrCommand { get { return (ServerCommand)_commandId; } }

        public static AsyncToken Execute(Command command)
        {
            CommandProcessor.Instance.ExecuteCommand(command);
            return command.AsyncToken;
        }

        /// <summary>
        /// The responder is created from its type and added after the request has already been
        /// handed to the processor.
        /// </summary>
        public static AsyncToken Execute<TResponder>(Command command) where TResponder:Responder
        {
            CommandProcessor.Instance.ExecuteCommand(command);
            Responder responder = ClassUtils.createInstance<TResponder>();
            command.AsyncToken.AddResponder(responder);
            return command.AsyncToken;
        }

        public static AsyncToken ExecuteWithUIResponder(Command command, Action<ServiceException> onExecuteFault = null)
        {
            // Commands that change resources are checked first. If assertOnEnoughResources returns
            // true, the command is never sent, onExecuteFault (when given) receives a
            // ServiceException, and this method adds no responders to the returned token.
            if(ClassUtils.isImplementInterface<IChangedResourcesCommand>(command))
            {
                if(ChangeResourcesResponder.assertOnEnoughResources(command as IChangedResourcesCommand) == true)
                {
                    if(onExecuteFault != null)
                        onExecuteFault(new ServiceException("Cant execute command "+command.CurrCommand+" because of not enough resources"));
                    return command.AsyncToken;
                }
                else
                    command.AsyncToken.AddResponder(new ChangeResourcesResponder());
            }

            CommandProcessor.Instance.ExecuteCommand(command);
            command.AsyncToken.AddResponder(new UIResponder<Command>());
            return command.AsyncToken;
        }

        internal string MessageId
        {
            get { return _messageId; }
        }

        public AsyncToken AsyncToken
        {
            get { return _asyncToken; }
        }

        public void OnCommandResult(CommandData data)
        {
            try
            {
                // A failed reply still takes the response path when _alwaysFireResponse is set;
                // otherwise the server's "error" string becomes a CommandException fault.
                if (data.GetBool("success") || _alwaysFireResponse)
                {
                    Response response = DoProcessResponse(data);
                    _asyncToken.FireResponse(response);
                }
                else
                {
                    _asyncToken.FireFault(DoProcessError(new CommandException(data.GetString("error"), data, this)));
                }
            }
            catch (Exception exception)
            {
                // An exception from building or firing the response is turned into a fault and
                // logged, so it ends on the token instead of escaping to the processor.
                _asyncToken.FireFault(new ApplyCommandException("Internal error", exception, data, this));
                Debug.LogException(exception);
            }
        }

        public void OnCommandFail(Exception exception)
        {
            _asyncToken.FireFault((DoProcessError(new CommandException("Unable to call command " + GetType(), exception, null, this))));
        }

        internal virtual CommandData PrepareRequest()
        {
            CommandData data = new CommandData();
            // "cmd" and "messageId" are written before DoPrepareRequest, so a subclass that writes
            // keys of the same name would overwrite them.
            data.SetInt("cmd", _commandId);
            data.SetString("messageId", _messageId);
            DoPrepareRequest(data);

            return data;
        }

        protected virtual Response DoProcessResponse(CommandData data)
        {
            return new Response(this, data);
        }

        protected virtual void DoPrepareRequest(CommandData data)
        {
        }

        protected CommandException DoProcessError(CommandException exception)
        {
            return exception;
        }
    }
}
