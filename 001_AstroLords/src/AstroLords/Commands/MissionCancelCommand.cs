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
            // Unwraps the nested "data" object, so the base class receives only that inner object
            // and not the whole reply.
            data = data.GetCommandData("data");
            nextUpdateDate = data.GetLong("nextUpdateDate");
            return base.DoProcessResponse(data);
        }
    }
}
