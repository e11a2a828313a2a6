/*
 * Espionage missions reuse the pirate raid's spy count and spy deduction and add a destination
 * base. The out-of-range variant sends a different server command and adds a configured extra
 * price on top of the deuterium and spies.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateEspionage : MissionCreatePirateRaid
    {
        private readonly MissionDestinationBaseInfo destination;

        public MissionCreateEspionage(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination)
            : base(baseId, spies, accelerated, ServerCommand.MissionCreateEspionage)
        {
            this.destination = destination;
        }

        /// <summary>
        /// Protected so subclasses can send the same payload under another server command.
        /// </summary>
        protected MissionCreateEspionage(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination,
            ServerCommand command) : base(baseId, spies, accelerated, command)
        {
            this.destination = destination;
        }

        public override MissionType missionType { get { return MissionType.ESPIONAGE; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            // The destination's prepared commandData is nested unchanged. The raid chain then adds
            // "spies", baseId and accelerated.
            data.SetCommandData("destination", destination.commandData);
            
            base.DoPrepareRequest (data);
        }
    }

    public class MissionCreateEspionageOutOfRadarRange : MissionCreateEspionage
    {
        public MissionCreateEspionageOutOfRadarRange(long baseId, int spies, bool accelerated,
            MissionDestinationBaseInfo destination)
            : base(baseId, spies, accelerated, destination, ServerCommand.MissionCreateEspionageOutOfRadarRange)
        {
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                var res = base.getChangedResources;
                // Passes the raid's list by ref to AppUtils.addResourcesFromContainer together
                // with the configured out-of-radar-range price, and returns the result.
                AppUtils.addResourcesFromContainer(ref res, ConfigController.Instance.getConfig<MissionConfig>().espionageMissionSendOutRadarRangePrice);
                return res;
            }
        }
    }
}
