/*
 * Handlers for server messages that are routed by command type. CommandHandler turns a successful
 * reply into a freshly created TResultType via ApplyCommandData and passes it to the result
 * callback, or else reports the failure to the fail callback. BasicCommandResult simply keeps the
 * raw data.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Commands;
using UnityEngine;

namespace AstroLords.Commands
{
    public sealed class BasicCommandResult : ICommandAdapter
	{
		public CommandData data;
		
		public BasicCommandResult(){}
		
		public void ApplyCommandData(CommandData data)
		{
			this.data = data;
		}
	}
	
	public sealed class CommandHandler<TResultType> : ICommandHandler where TResultType : ICommandAdapter, new()
    {
        private readonly Action<TResultType> _resultHandler;
        private readonly Action<Exception> _failHandler;

        public CommandHandler(Action<TResultType> resultHandler) : this(resultHandler, null, 0)
        {
        }

        public CommandHandler(Action<TResultType> resultHandler, Action<Exception> failHandler) : this(resultHandler, failHandler, 0)
        {
        }

        public CommandHandler(Action<TResultType> resultHandler, Action<Exception> failHandler, int failAfterDelay)
        {
            _resultHandler = resultHandler;
            _failHandler = failHandler;
        }

        public void OnCommandResult(CommandData commandData)
        {
            TResultType commandResult = new TResultType();
            CommandException resultError = null;

            // A reply whose "success" is false never reaches ApplyCommandData. The fail callback
            // gets the server's "error" text, or "Unknown server error" when that key is missing,
            // and nothing else happens when no fail callback was given.
            if (commandData.GetBool("success") == false)
            {
                if (_failHandler != null)
                    _failHandler(new CommandException(commandData.ContainsKey("error") ? commandData.GetString("error") : "Unknown server error"));

                return;
            }

            try
            {
                commandResult.ApplyCommandData(commandData);
            }
            catch (Exception e)
            {
                // A parse failure goes to the fail callback and the log, and the result callback
                // is skipped.
                resultError = new CommandException("Unable to create result object from command data", e);
                if (_failHandler != null)
                    _failHandler(resultError);
                Debug.LogException(resultError);
                return;
            }

            if (_resultHandler != null)
            {
                try
                {
                    _resultHandler(commandResult);
                }
                catch (Exception e)
                {
                    // Exceptions from the result callback are only logged, so they do not
                    // propagate back to the code that delivered the data.
                    Debug.LogException(e);
                    Debug.LogError("Unable to call onGetHangarResponseEvent handler:" + e.Message);
                }
            }
        }

        public void OnCommandFail(Exception exception)
        {
            if (_failHandler != null)
                _failHandler(exception);
        }
    }
}
