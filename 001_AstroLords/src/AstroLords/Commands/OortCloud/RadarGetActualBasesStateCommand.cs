/*
 * Queries the radar for the current state of a target player's bases. It sends the viewing base
 * id, the target's player type as an integer and the player name. The raw reply is kept in the
 * public data field for the caller to read.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
    public class RadarGetActualBasesStateCommand : TimeoutCommand
    {
        public readonly long baseId;
        public readonly long targetBaseId;
        public readonly PlayerType playerType;
        public readonly string playerName;
        
        public CommandData data;

        public RadarGetActualBasesStateCommand(long baseId, long targetBaseId, PlayerType playerType, string playerName)
            : base((int)ServerCommand.RadarGetActualBasesState)
        {
            this.baseId = baseId;
            this.playerName = playerName;
            this.playerType = playerType;
            this.targetBaseId = targetBaseId;
        }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetLong("baseId", baseId);
            data.SetInt("playerType",(int)playerType);
            data.SetString("playerName",playerName);
            
            base.DoPrepareRequest( data );
        }

        protected override Response DoProcessResponse (CommandData data)
        {
            // The full reply is stored before base processing runs, so it is available even if the
            // base returns a generic response.
            this.data = data;
            return base.DoProcessResponse(data);
        }
    }
}
