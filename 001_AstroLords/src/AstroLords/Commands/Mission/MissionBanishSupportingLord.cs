/*
 * Builds a request naming a mission and a lord so that lord can be banished from supporting that
 * mission. The reply is handled entirely by TimeoutCommand.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.Mission
{
    public class MissionBanishSupportingLord : TimeoutCommand
    {
        #region Private Fields

        private string missionId;
        private long lordId;

        #endregion

        public MissionBanishSupportingLord(string missionId, long lordId)
            : base((int)ServerCommand.MissionBanishSupportLord)
        {
            this.missionId = missionId;
            this.lordId = lordId;
        }

        /// <summary>
        /// Writes both ids first, then hands the data to the base implementation.
        /// </summary>
        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetString( "missionId", missionId );
            data.SetLong( "lordId", lordId );
            
            base.DoPrepareRequest( data );
        }
    }
}
