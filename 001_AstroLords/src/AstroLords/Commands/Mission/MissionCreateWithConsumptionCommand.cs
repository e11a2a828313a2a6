/*
 * Shared base for lord missions that use up microchips. It stores the consumption total and
 * appends it to the inherited resource list.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateWithConsumptionCommand : MissionCreateCommand, IChangedResourcesCommand, IChangedResourcesOnBaseCommand
    {
        readonly int _summConsumption;

        public MissionCreateWithConsumptionCommand(long baseId, bool accelerated, ServerCommand command, int summConsumption)
            : base(baseId, accelerated, command)
        {
            _summConsumption = summConsumption;
        }

        /// <summary>
        /// Leaves the consumption at 0, so the appended Microchip entry is 0.
        /// </summary>
        public MissionCreateWithConsumptionCommand(ServerCommand command) : base(command)
        {
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                // Example: not accelerated with a consumption of 120 gives [Deuterium 0, Microchip
                // 120].
                var res = base.getChangedResources;
                res.Add(new ResourceInfo(EntityType.Microchip, _summConsumption));
                return res;
            }
        }
    }
}
