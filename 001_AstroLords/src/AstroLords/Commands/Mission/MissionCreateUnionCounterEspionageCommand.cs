/*
 * Sends spies on a counter-espionage mission against an enemy base on behalf of an ally. The
 * request names the banishing user and a nested destination made of the enemy name and base id;
 * the base chain then adds baseId and accelerated. The spies are reported as a resource to deduct,
 * along with any acceleration deuterium.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateUnionCounterEspionageCommand : MissionCreateCommand, IChangedResourcesCommand,
                                                         IChangedResourcesOnBaseCommand
    {
        public readonly int spies;
        public readonly string banishingUserName;
        public readonly string enemyName;
        public readonly long enemyBaseId;

        public MissionCreateUnionCounterEspionageCommand(long baseId, int spies, bool accelerated,
            string banishingUserName, string enemyName, long enemyBaseId) : base(baseId, accelerated, ServerCommand.MissionCreateUnionCounterEspionage)
        {
            this.spies = spies;
            this.banishingUserName = banishingUserName;
            this.enemyName = enemyName;
            this.enemyBaseId = enemyBaseId;
        }

        public override MissionType missionType { get { return MissionType.COUNTER_ESPIONAGE_ON_ALLY; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetInt("spies", spies);
            data.SetString("banishingUserName", banishingUserName);
            // The enemy target goes in a nested "destination" object, matching the shape used by
            // other destination-based missions.
            var destination = new CommandData();
            destination.SetString("username", enemyName);
            destination.SetLong("baseId", enemyBaseId);
            data.SetCommandData("destination", destination);
            base.DoPrepareRequest (data);
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                // Example: 4 spies without acceleration gives [Deuterium 0, Spy 4].
                var res = base.getChangedResources;
                res.Add(new ResourceInfo(EntityType.Spy, spies));
                return res;
            }
        }
    }
}
