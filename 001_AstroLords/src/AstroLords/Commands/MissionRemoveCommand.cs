/*
 * Removes several missions in one request by sending their ids as an array under "missions".
 */
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
    public class MissionRemoveCommand : BaseMissionActionCommand
    {
        public readonly List<string> listIds;

        /// <summary>
        /// The base receives "-1" as its single mission id. The real ids are copied into listIds,
        /// so later changes to the caller's list do not alter what is sent.
        /// </summary>
        public MissionRemoveCommand(List<string> missionIds)
            : base("-1", ServerCommand.MissionRemove)
        {
            listIds = new List<string>(missionIds);
        }
        protected override void DoPrepareRequest (CommandData data)
        {
            System.Collections.ArrayList missions = new System.Collections.ArrayList(listIds);
            data.SetArray("missions", missions);
            base.DoPrepareRequest(data);
        }
    }
}
