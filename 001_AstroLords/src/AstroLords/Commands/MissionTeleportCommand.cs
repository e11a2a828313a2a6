/*
 * Teleports one mission. All request and reply handling comes from BaseMissionActionCommand.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
    public class MissionTeleportCommand : BaseMissionActionCommand
    {
        public MissionTeleportCommand(string missionId)
            : base(missionId, ServerCommand.MissionTeleport)
        {
        }
    }
}
