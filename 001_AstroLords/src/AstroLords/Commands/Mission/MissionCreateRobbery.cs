/*
 * Two robbery requests share MissionType.ROBBERY. The player version sends lords against a
 * destination base, spends microchips and returns MissionCreateRobberyResponse, whose typed
 * property casts back to the command. The alien version names only a player and passes -1 as
 * baseId and false for acceleration to the base constructor.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    /// <summary>
    /// responseRobberyCommand is null when the response came from a different command type.
    /// </summary>
    public sealed class MissionCreateRobberyResponse : MissionCreateResponse
    {
        public MissionCreateRobberyResponse(Command command, CommandData data)
            : base(command, data)
        {
        }
        public MissionCreateRobberyCommand responseRobberyCommand
        {
            get
            {
                return command as MissionCreateRobberyCommand;
            }
        }
    }
    public class MissionCreateRobberyCommand : MissionCreateWithConsumptionCommand
    {

        readonly MissionDestinationBaseInfo _destination;
        readonly int _retreatPercentage;
        readonly IEnumerable<long> _lordIds;
        readonly bool _visibleForAllies;

        public MissionCreateRobberyCommand(long baseId, int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies)
            : base(baseId, accelerated, ServerCommand.MissionCreateRobbery, summConsumption)
        {
            _destination = destianation;
            _retreatPercentage = retreatPercentage;
            _lordIds = lordIds;
            _visibleForAllies = visibleForAllies;
        }

        public override MissionType missionType { get { return MissionType.ROBBERY; } }
        
        /// <summary>
        /// Robbery sends the destination's own player type as an integer, whereas capture sends a
        /// fixed value.
        /// </summary>
        protected override void DoPrepareRequest (CommandData data)
        {
            var destinationCommand = new CommandData();
            destinationCommand.SetString("username", _destination.username);
            destinationCommand.SetLong("baseId", _destination.destinationBase.id);
            destinationCommand.SetInt("playerType", (int)_destination.playerType);
            data.SetCommandData("destination", destinationCommand);
            data.SetInt("retreatPercentage", _retreatPercentage);
            data.SetArray("lords", _lordIds.ToArrayList());
            data.SetBool("visible", _visibleForAllies);

            base.DoPrepareRequest(data);
        }

        /// <summary>
        /// Returns the full reply. Base processing still sets missionId and nextUpdateData from the
        /// inner "data" object.
        /// </summary>
        protected override Response DoProcessResponse(CommandData data)
        {
            base.DoProcessResponse(data);
            
            return new MissionCreateRobberyResponse(this, data);
        }
    }

    /// <summary>
    /// With accelerated false, the inherited getChangedResources gives a single Deuterium entry of
    /// 0 for this command.
    /// </summary>
    public class MissionCreateRobberyFromAlienCommand : MissionCreateCommand, IChangedResourcesCommand,
                                                            IChangedResourcesOnBaseCommand
    {
        public string playerName;

        public MissionCreateRobberyFromAlienCommand(string playerName) : base(-1, false, ServerCommand.MissionCreateRobberyFromAlien)
        {
            this.playerName = playerName;
        }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetString( "playerName", playerName );
        }

        public override MissionType missionType { get { return MissionType.ROBBERY; } }
    }
}
