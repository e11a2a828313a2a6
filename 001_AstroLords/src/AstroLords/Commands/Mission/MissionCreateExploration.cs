/*
 * Sends pilots from a base to explore a sector. The pilots are reported as resources to deduct,
 * alongside any deuterium spent on acceleration.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateExploration : MissionCreateCommand
    {
        public readonly int pilots;
        public readonly long sectorId;

        public MissionCreateExploration(long baseId, int pilots, bool accelerated, long sectorId)
            : base(baseId, accelerated, ServerCommand.MissionCreateExploration)
        {
            this.pilots = pilots;
            this.sectorId = sectorId;
        }

        public override MissionType missionType { get { return MissionType.EXPLORATION; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            // Pilots and sector are written before the base adds baseId and accelerated.
            data.SetInt("pilots", pilots);
            data.SetLong("sectorId", sectorId);
            
            base.DoPrepareRequest(data);
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                // Example: 5 pilots without acceleration gives [Deuterium 0, Pilot 5].
                var res = base.getChangedResources;
                res.Add(new ResourceInfo(EntityType.Pilot, pilots));
                return res;
            }
        }
    }
}
