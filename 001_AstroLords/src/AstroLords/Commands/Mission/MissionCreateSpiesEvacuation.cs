/*
 * Requests the evacuation of spies from another player's base. The target is described as a nested
 * "source" object holding player name, base id and player type. The reply is wrapped in
 * MissionCreateSpiesEvacuationResponse so callers can reach the command through a typed property.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public sealed class MissionCreateSpiesEvacuationResponse : MissionCreateResponse
    {
        public MissionCreateSpiesEvacuationResponse(Command command, CommandData data)
            : base(command, data)
        {
        }
        /// <summary>
        /// Returns null if the response was built for some other command type.
        /// </summary>
        public MissionCreateSpiesEvacuationCommand responseEvacuationCommand
        {
            get
            {
                return this.command as MissionCreateSpiesEvacuationCommand;
            }
        }
    }

    public sealed class MissionCreateSpiesEvacuationCommand : MissionCreateCommand, IChangedResourcesCommand,
                                                   IChangedResourcesOnBaseCommand
    {
        public readonly string username;
        public readonly Domain.Diplomacy.PlayerType playerType;

        public MissionCreateSpiesEvacuationCommand(string username, Domain.Diplomacy.PlayerType playerType,
                                                 long baseId, bool accelerated)
            : base(baseId, accelerated, ServerCommand.MissionCreateSpiesEvacuation)
        {

            this.playerType = playerType;
            this.username = username;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            var commandData = new CommandData();
            commandData.SetString("playerName", username);
            // The same baseId is written inside "source" here and again at the top level by
            // MissionCreateCommand.
            commandData.SetLong("baseId", baseId);
            commandData.SetInt("playerType", (int)playerType);

            data.SetCommandData("source", commandData);
            data.SetBool( "accelerated", accelerated );
            base.DoPrepareRequest(data);
        }

        /// <summary>
        /// Base processing plays the sound and records missionId. Its own response object is
        /// dropped in favour of the typed one, which holds the full reply.
        /// </summary>
        protected override Response DoProcessResponse(CommandData data)
        {
            
            base.DoProcessResponse(data);

            return new MissionCreateSpiesEvacuationResponse(this, data);
        }

    }
}
