/*
 * Sends a lord id together with another player's name under "interactingUserName" to release that
 * lord. Reply handling is left to TimeoutCommand.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.Mission
{
    public class MissionReleaseLordCommand : TimeoutCommand
    {
        private long lordId;
        private string username;

        public MissionReleaseLordCommand(long lordId, string userName)
            : base((int)ServerCommand.MissionReleaseLord)
        {
            this.lordId = lordId;
            this.username = userName;
        }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetLong( "lordId", lordId );
            data.SetString( "interactingUserName", username );
            base.DoPrepareRequest( data );
        }
    }
}
