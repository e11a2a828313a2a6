/*
 * Requests a transport of cyborgs between two of the player's bases. Instead of the inherited
 * baseId, it sends explicit source and destination ids and a list of cyborg type and quantity
 * pairs. It reports the source base, and the cyborg list itself, as the resources that change.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public sealed class MissionCreateCyborgsTransportationCommand : MissionCreateCommand, IChangedResourcesCommand,
                                                           IChangedResourcesOnBaseCommand
    {
        public readonly long sourceBaseId;
        public readonly long destinationBaseId;
        public readonly List<ResourceInfo> cyborgs;
        public readonly bool improved;

        public MissionCreateCyborgsTransportationCommand( long sourceBaseId, long destinationBaseId, List<ResourceInfo> cyborgs,bool improved )
            : base(ServerCommand.MissionCreateCyborgsTransportation)
        {
            this.sourceBaseId = sourceBaseId;
            this.destinationBaseId = destinationBaseId;
            this.cyborgs = cyborgs;
            this.improved = improved;
        }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetLong("sourceBaseId", sourceBaseId);
            data.SetLong("destinationBaseId", destinationBaseId);
            data.SetBool( "improved", improved );
            var resourcesArray = new System.Collections.ArrayList();
            // Each ResourceInfo becomes a nested object holding its type as an integer and its
            // quantity. An empty list sends an empty array.
            foreach (var resourceInfo in cyborgs)
            {
                CommandData resourceData = new CommandData();
                resourceData.SetInt( "type", (int)resourceInfo.type );
                resourceData.SetInt("quantity", resourceInfo.quantity);
                resourcesArray.Add(resourceData);
            }
            data.SetArray("cyborgs", resourcesArray);
        }
        
        /// <summary>
        /// Points resource bookkeeping at the sending base, because the constructor used leaves the
        /// inherited baseId at 0.
        /// </summary>
        public override long getBaseId
        {
            get
            {
                return sourceBaseId;
            }
        }

        /// <summary>
        /// Returns the caller's own list rather than a copy. No deuterium entry is included,
        /// because the base getter is not consulted.
        /// </summary>
        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                return cyborgs;
            }
        }
    }
}
