/*
 * Sends a request naming another player under "interactingUserName". It has no response handling
 * of its own.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
    public class MissionFakeSetCommand : TimeoutCommand
    {
        private readonly string _interactingUserName;
        public MissionFakeSetCommand(string interactingUserName) : base((int)ServerCommand.MissionFakeSet)
        {
            _interactingUserName = interactingUserName;
        }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetString("interactingUserName", _interactingUserName);
            
            base.DoPrepareRequest(data);
        }
    }
}
