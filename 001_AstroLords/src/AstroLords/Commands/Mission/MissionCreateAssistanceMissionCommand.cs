/*
 * Defines three mission-creation requests that spend microchips through
 * MissionCreateWithConsumptionCommand: joining another player's attack mission, capturing a base,
 * and capturing an empty asteroid. Each command writes its own fields into the request and then
 * calls the base chain, which adds baseId and accelerated and later reads the created mission's id
 * from the reply. The assistance and capture commands wrap the reply in a response object whose
 * command property casts back to the concrete command, so callers can reach the fields they sent.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    /// <summary>
    /// Joins an existing mission rather than targeting a base, so accelerated is always false and
    /// the mission being joined is identified by assistanceMissionId.
    /// </summary>
    public class MissionCreateAssistanceMissionCommand : MissionCreateWithConsumptionCommand
    {
        /// <summary>
        /// Id of the mission being assisted, sent as "missionId". It is separate from the inherited
        /// missionId, which is filled from the reply's "id".
        /// </summary>
        public readonly string assistanceMissionId;

        readonly IEnumerable<long> _lordIds;
        readonly int _retreatPercentage;

        public MissionCreateAssistanceMissionCommand(long baseId, string assistanceMissionId, IEnumerable<long> lordIds, int retreatPercentage, int summConsumption)
            : base(baseId, false, ServerCommand.MissionCreateAssistance, summConsumption)
        {
            this.assistanceMissionId = assistanceMissionId;
            _lordIds = lordIds;
            _retreatPercentage = retreatPercentage;
        }

        public override MissionType missionType { get { return MissionType.ATTACK_ASSISTANCE; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetLong("baseId",baseId);
            data.SetInt("retreatPercentage",_retreatPercentage);
            // The lord sequence is converted here, so a lazily built sequence is enumerated when
            // the request is prepared, not in the constructor.
            data.SetArray("lords", _lordIds.ToArrayList());
            data.SetString("missionId",assistanceMissionId);

            base.DoPrepareRequest( data );
        }

        /// <summary>
        /// The base call still plays the mission sound and fills missionId and nextUpdateData. Its
        /// response object is discarded, and the one returned here carries the full reply rather
        /// than the inner "data" object.
        /// </summary>
        protected override Response DoProcessResponse (CommandData data)
        {
            base.DoProcessResponse( data );

            return new MissionCreateResponse(this, data);
        }
    }

    /// <summary>
    /// Response for capture missions. responseCaptureCommand returns the sending command typed as
    /// MissionCreateCaptureCommand, or null if another command type produced the response.
    /// </summary>
    public sealed class MissionCreateCaptureResponse : MissionCreateResponse
    {
        public MissionCreateCaptureResponse(Command command, CommandData data)
            : base(command, data)
        {
        }

        public MissionCreateCaptureCommand responseCaptureCommand
        {
            get
            {
                return command as MissionCreateCaptureCommand;
            }
        }
    }

    /// <summary>
    /// Capture mission against another player's base, with a flag sent as "visible" that marks the
    /// mission visible for allies.
    /// </summary>
    public class MissionCreateCaptureCommand : MissionCreateWithConsumptionCommand
    {

        readonly MissionDestinationBaseInfo _destination;
        readonly int _retreatPercentage;
        readonly IEnumerable<long> _lordIds;
        readonly bool _visibleForAllies;

        public MissionCreateCaptureCommand(long baseId, int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies)
            : base(baseId, accelerated, ServerCommand.MissionCreateCapture, summConsumption)
        {
            _destination = destianation;
            _retreatPercentage = retreatPercentage;
            _lordIds = lordIds;
            _visibleForAllies = visibleForAllies;
        }
        
        public override MissionType missionType { get { return MissionType.CAPTURE; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            // The destination is sent as a nested object holding the target's username and base
            // id. Capture writes playerType as a fixed 0, whereas robbery sends the destination's
            // own player type.
            var destinationCommand = new CommandData();
            destinationCommand.SetString("username", _destination.username);
            destinationCommand.SetLong("baseId", _destination.destinationBase.id);
            destinationCommand.SetInt("playerType", 0);
            data.SetCommandData("destination", destinationCommand);
            data.SetBool("visible", _visibleForAllies);

            data.SetInt("retreatPercentage", _retreatPercentage);
            data.SetArray("lords", _lordIds.ToArrayList());

            base.DoPrepareRequest(data);
        }

        /// <summary>
        /// Returns the full reply, not the inner "data", wrapped in the capture-specific response.
        /// </summary>
        protected override Response DoProcessResponse(CommandData data)
        {
            base.DoProcessResponse(data);

            return new MissionCreateCaptureResponse(this, data);
        }
    }
    
    /// <summary>
    /// Sends lords to take an asteroid identified by a string id. No destination player is
    /// involved, and the default MissionCreateResponse from the base is returned.
    /// </summary>
    public class MissionCreateCaptureEmptyAsteroidCommand : MissionCreateWithConsumptionCommand
    {
        readonly string _asteroidId;
        readonly IEnumerable<long> _lordIds;

        public MissionCreateCaptureEmptyAsteroidCommand(long baseId, bool accelerated, string asteroidId, IEnumerable<long> lordIds, int summConsumption)
            : base(baseId, accelerated, ServerCommand.MissionCreateCaptureEmptyAsteroid, summConsumption)
        {
            _asteroidId = asteroidId;
            _lordIds = lordIds;
        }

        public override MissionType missionType { get { return MissionType.CAPTURE_EMPTY_ASTEROID; } }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetString("asteroidId",_asteroidId);
            data.SetArray("lords", _lordIds.ToArrayList());
            
            base.DoPrepareRequest(data);
        }
    }
}
