/*
 * Fetches one mission by id and ownership kind and keeps the raw reply in the public data field,
 * where the caller parses it after the command completes.
 */
using AstroLords.Domain.Missions;
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
    public class MissionGetCommand : TimeoutCommand
    {
        public readonly string missionId;
        public readonly MissionAccessory accessory;

        public Astrolords.Datatypes.CommandData data;
        
        public MissionGetCommand(string missionId, MissionAccessory accessory)
            : base((int)ServerCommand.MissionGetSingle)
        {
            this.missionId = missionId;
            this.accessory = accessory;
        }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetString("missionId", missionId);
            // The MissionAccessory value is sent as its integer under "ownership".
            data.SetInt("ownership", (int)accessory);

            base.DoPrepareRequest(data);
        }

        protected override Response DoProcessResponse(CommandData data)
        {
            // Stores the full reply, not an inner "data" object.
            this.data = data;
            
            return base.DoProcessResponse(data);
        }
    }
}
