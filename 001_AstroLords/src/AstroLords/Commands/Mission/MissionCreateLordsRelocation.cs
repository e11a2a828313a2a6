/*
 * Moves lords from one base to another as a mission, charging microchips. The source base doubles
 * as the inherited baseId, so getBaseId and the base-class "baseId" field both refer to it.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateLordsRelocation : MissionCreateWithConsumptionCommand
    {
        readonly long _destinationBaseId;
        readonly IEnumerable<long> _lordIds;
        
        public MissionCreateLordsRelocation(long sourceBaseId, long destinationBaseId, IEnumerable<long> lordIds, bool accelerated, int summConsumption)
            : base(sourceBaseId, accelerated, ServerCommand.MissionCreateLordsRelocation, summConsumption)
        {
            _destinationBaseId = destinationBaseId;
            _lordIds = lordIds;
        }
        
        public override MissionType missionType { get { return MissionType.LORDS_RELOCATION; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            // The same id is sent twice: as "sourceBaseId" here and as "baseId" from
            // MissionCreateCommand.
            data.SetLong("sourceBaseId", baseId);
            data.SetLong("destinationBaseId", _destinationBaseId);
            data.SetArray("lords", _lordIds.ToArrayList());
            
            base.DoPrepareRequest(data);
        }

        /// <summary>
        /// Runs base processing for the sound and the id fields, but keeps the full reply in the
        /// returned response.
        /// </summary>
        protected override Response DoProcessResponse(CommandData data)
        {
            base.DoProcessResponse(data);
            return new MissionCreateResponse(this, data);
        }
    }
}
