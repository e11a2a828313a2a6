/*
 * Requests a support mission that sends lords to another player's base for a set assistance time,
 * spending microchips and optionally paying for acceleration. Its fields are written into the
 * request before the base chain adds baseId and accelerated. After the base records the new
 * mission id, the whole reply is wrapped in MissionCreateResponse.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateHelpCommand : MissionCreateWithConsumptionCommand
    {
        readonly MissionDestinationBaseInfo _destination;
        readonly int _retreatPercentage;
        readonly IEnumerable<long> _lordIds;
        readonly long _assistanceTime;

        public MissionCreateHelpCommand(long baseId, int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, long assistanceTime, int summConsumption)
            : base(baseId, accelerated, ServerCommand.MissionCreateHelp, summConsumption)
        {
            _destination = destianation;
            _retreatPercentage = retreatPercentage;
            _lordIds = lordIds;
            _assistanceTime = assistanceTime;
        }

        public override MissionType missionType { get { return MissionType.SUPPORT; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            // Unlike capture and robbery, this nested destination holds only username and base id,
            // with no playerType.
            var destinationCommand = new CommandData();
            destinationCommand.SetString("username", _destination.username);
            destinationCommand.SetLong("baseId", _destination.destinationBase.id);

            data.SetCommandData("destination", destinationCommand);
            data.SetInt("retreatPercentage", _retreatPercentage);
            data.SetArray("lords", _lordIds.ToArrayList());
            data.SetLong("assistanceTime", _assistanceTime);
            
            base.DoPrepareRequest(data);
        }

        /// <summary>
        /// The base call plays the sound and sets missionId and nextUpdateData from the inner
        /// "data". The returned response carries the full reply instead.
        /// </summary>
        protected override Response DoProcessResponse(CommandData data)
        {
            base.DoProcessResponse(data);

            return new MissionCreateResponse(this, data);
        }
    }
}
