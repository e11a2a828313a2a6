/*
 * Base for all mission-creation requests. Subclasses write their own fields and then call
 * DoPrepareRequest here, which appends baseId and accelerated. On reply it plays the mission
 * sound, reads the new mission id and the next update time from the nested "data" object, and
 * wraps that object in MissionCreateResponse. getChangedResources gives the resources the client
 * should deduct, starting from the deuterium acceleration price, and subclasses append their own
 * entries to that list.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateCommand : TimeoutCommand
    {
        public string missionId;
        /// <summary>
        /// Filled from the reply's "nextUpdateDate" key.
        /// </summary>
        public long nextUpdateData;

        public readonly long baseId;
        public readonly bool accelerated;

        public MissionCreateCommand(long baseId, bool accelerated, ServerCommand command)
            : base((int) command)
        {
            this.baseId = baseId;
            this.accelerated = accelerated;
        }

        /// <summary>
        /// Leaves baseId at 0 and accelerated false, so subclasses using this constructor supply
        /// their own ids.
        /// </summary>
        public MissionCreateCommand(ServerCommand command) : base((int) command)
        {
        }

        /// <summary>
        /// Every concrete command overrides this. The base getter throws, and getChangedResources
        /// reads it only when accelerated is true.
        /// </summary>
        public virtual MissionType missionType
        {
            get { throw new System.NotImplementedException("Need set missionType"); }
        }

        protected override void DoPrepareRequest (CommandData data)
        {
            data.SetLong("baseId", baseId);
            data.SetBool("accelerated", accelerated);
            base.DoPrepareRequest(data);
        }

        protected override Response DoProcessResponse(CommandData data)
        {
            SoundController.Instance.CreateMissionSound();
            
            data = data.GetCommandData( "data" );
            missionId = data.GetString( "id" );
            nextUpdateData = data.GetLong("nextUpdateDate");
            
            return new MissionCreateResponse(this, data);
        }

        public virtual long getBaseId
        {
            get
            {
                return baseId;
            }
        }

        public virtual List<ResourceInfo> getChangedResources
        {
            get
            {
                // Example: a non-accelerated mission yields a single Deuterium entry of 0. An
                // accelerated one looks up the price for its missionType in MissionConfig.
                int accelerationPrice = accelerated ? ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[missionType] : 0;
                // A new list is built on every read, so subclasses can append to it without
                // touching shared state.
                return new List<ResourceInfo>
                {
                    new ResourceInfo(EntityType.Deuterium, accelerationPrice)
                };
            }
        }
    }

    #region Response
    public class MissionCreateResponse : Response
    {
        public MissionCreateResponse(Command command, CommandData data)
            : base( command, data )
        {
        }

        public MissionCreateCommand responseCommand
        {
            get
            {
                return command as MissionCreateCommand;
            }
        }
    }
    #endregion
}
