/*
 * A pirate raid sends spies from a base. Its command code is a default parameter, so subclasses
 * such as espionage and the fake raid reuse the spy field and the spy deduction under other server
 * commands. The fake variant also adds another player's name.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreatePirateRaid : MissionCreateCommand
    {
        private readonly int _spies;

        public MissionCreatePirateRaid(long baseId, int spies, bool accelerated,
            ServerCommand command = ServerCommand.MissionCreatePirateRaid) : base (baseId, accelerated, command)
        {
            _spies = spies;
        }

        public override MissionType missionType { get { return MissionType.PIRATE_RAID; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetInt("spies", _spies);
            base.DoPrepareRequest (data);
        }

        /// <summary>
        /// Example: 3 spies with acceleration gives the Deuterium entry holding the raid's
        /// configured acceleration price, followed by Spy 3.
        /// </summary>
        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                var res = base.getChangedResources;
                res.Add(new ResourceInfo(EntityType.Spy, _spies));
                return res;
            }
        }
    }

    public class MissionCreatePirateRaidFake : MissionCreatePirateRaid
    {
        readonly string _userName;

        public MissionCreatePirateRaidFake( long baseId, int spies, bool accelerated, string userName, ServerCommand command = ServerCommand.MissionCreatePirateRaidFake ) 
            : base( baseId, spies, accelerated, command )
        {
            _userName = userName;
        }

        /// <summary>
        /// Writes the username first; the spy count and base fields follow through the raid chain.
        /// </summary>
        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("interactingUserName", _userName);
            base.DoPrepareRequest(data);
        }
    }
}
