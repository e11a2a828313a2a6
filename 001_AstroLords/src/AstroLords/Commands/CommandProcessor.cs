/*
 * Routes each message from NetworkCommandsProcessor. A reply carrying the "messageId" of a pending
 * Command goes to that command once; everything else goes to the handler registered for its
 * ServerCommand. The lazily created singleton subscribes to the network event in its constructor,
 * so the first Instance access starts routing. ExecuteCommand records a command as pending before
 * sending it, so a fast reply can still find it.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;


namespace AstroLords.Commands
{
    public sealed class CommandProcessor
    {
        /// <summary>
        /// Holds at most one handler per ServerCommand; RegisterHandler throws on a second
        /// registration for the same command until that command is unregistered.
        /// </summary>
        private readonly Dictionary<ServerCommand, ICommandHandler> _commandHandlers;
        /// <summary>
        /// Pending commands keyed by message id; an entry is removed after its reply has been
        /// dispatched.
        /// </summary>
        private readonly Dictionary<string, Command> _commands;

        private static CommandProcessor s_instance;

        private CommandProcessor()
        {
            NetworkCommandsProcessor.Instance.OnDataReceived += OnDataReceived;

            _commandHandlers = new Dictionary<ServerCommand, ICommandHandler>();
            _commands = new Dictionary<string, Command>();
        }
        
        /// <summary>
        /// Clears handlers and pending commands but keeps the network subscription, so routing
        /// continues against empty tables.
        /// </summary>
        public void Reset()
        {
        	_commandHandlers.Clear();
        	_commands.Clear();
        }

        public static CommandProcessor Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new CommandProcessor();

                return s_instance;
            }
        }

        public void RegisterHandler(ServerCommand command, ICommandHandler handler)
        {
            lock (_commandHandlers)
                _commandHandlers.Add(command, handler);
        }

        public void UnregisterHandler(ServerCommand command)
        {
            lock (_commandHandlers)
                _commandHandlers.Remove(command);
        }

        public void ExecuteCommand(Command command)
        {
            // Executing the same instance twice throws, because its message id is already a key.
            lock (_commands)
                _commands.Add(command.MessageId, command);
            logSendindData(command.MessageId);

            NetworkCommandsProcessor.SendToServer(command.PrepareRequest());
        }

        /// <summary>
        /// Re-keys a pending command so that a reply carrying destCommandMessageId reaches it.
        /// Unknown source ids are ignored, and a destination id that is already in use makes Add
        /// throw.
        /// </summary>
        public void TransferResponders(string sourceCommandMessageId, string destCommandMessageId)
        {
        	if (!_commands.ContainsKey(sourceCommandMessageId))
        		return;
        		
        	// Copy source command to dest key
        	_commands.Add(destCommandMessageId, _commands[sourceCommandMessageId]);
        	
        	// Remove source command
        	_commands.Remove(sourceCommandMessageId);
        }

        private void OnDataReceived(CommandData commandData)
        {
            if (commandData.ContainsKey("messageId"))
            {
                lock (_commands)
                {
                    string messageId = commandData.GetString("messageId");
                    logReceivedMessage("Received message " + messageId);
                    // A message id with no pending command falls through to the handler lookup
                    // below.
                    if (_commands.ContainsKey(messageId))
                    {
                        Command command = _commands[messageId];
                        logReceivedMessage("Executing command " + command.GetType() + " for message " + messageId);
                        command.OnCommandResult(commandData);
                        _commands.Remove(messageId);
                        return;
                    }
                }
            }

            ServerCommand serverCmd = commandData.GetServerCommand();
            lock (_commandHandlers)
            {
                if(!_commandHandlers.ContainsKey(serverCmd))
                    return;
            }

            // The handler is called outside the lock.
            _commandHandlers[serverCmd].OnCommandResult(commandData);
        }
        
        private void logSendindData(string message){
        }
        private void logReceivedMessage(string message){
        }
    }
}
