/*
 * Requests cancellation of one mission and records when the client should next refresh it.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
    public class MissionCancelCommand : BaseMissionActionCommand
    {
        public long nextUpdateDate;

        public MissionCancelCommand(string missionId)
            : base(missionId, ServerCommand.MissionCancel)
        {
        }

        protected override Response DoProcessResponse(CommandData data)
        {
            // Reads the nested "data" object; the whole reply goes on, so responders see "success".
            nextUpdateDate = data.GetCommandData("data").GetLong("nextUpdateDate");
            return base.DoProcessResponse(data);
        }
    }
}
