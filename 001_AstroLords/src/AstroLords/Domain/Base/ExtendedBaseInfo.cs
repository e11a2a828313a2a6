/*
 * One of the current player's bases as the base-wide screens see it: the base info plus its
 * starbase, what is stored on it and its spies, read from the player's base model.
 */
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Player;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Base
{
    /// <summary>
    /// Unlike plain BaseInfo fields, most values here are read live from the owner's base model on
    /// each access, looked up by playerId and id. When that player or base is not found, they fall
    /// back to empty values or zero.
    /// </summary>
    public class ExtendedBaseInfo : BaseInfo
    {
        /// <summary>
        /// A building of the base: its id, type and level.
        /// </summary>
        public class BuildingInfo
        {
            public readonly long id;
            public readonly EntityType type;
            public readonly int Level;

            public BuildingInfo(IReadonlyBuildingModel building)
            {
                id = building.Id;
                type = building.BuildingType;
                Level = building.Level;
            }
        }

        public readonly long playerId;

        public ExtendedBaseInfo(long baseId, long playerId, int index, string name, BasesConfig.BaseType baseType,
            BaseLocationInfo location, CommandData data)
            : base(baseId, index, name, baseType, location)
        {
            this.playerId = playerId;
            if (data != null)
            {
                // The data is applied after the base constructor, so its keys override the given
                // id, name and location. The type is then set back to baseType.
                ApplyCommandData(data);
            }
            Type = baseType;
            // InitFromModel runs last. Any movement already read from the data is kept; the
            // model's movement is used only if none was set.
            InitFromModel();
        }

        public ExtendedBaseInfo(IReadonlyBaseModel baseModel)
            : base(baseModel)
        {
            playerId = baseModel.PlayerId;
            InitFromModel();
        }

        private void InitFromModel()
        {
            IReadonlyBaseModel baseModel = BaseModel;
            if (baseModel == null)
            {
                return;
            }
            if (movementStorage == null)
            {
                movementStorage = new MovementStorageInfo(baseModel.Movement, baseModel.Location);
            }
            if (baseModel.Starbase != null)
            {
                // A starbase info is created only when the model has a starbase. Destroy releases
                // it.
                starBase = new StarBaseInfo(id, playerId);
            }
        }

        private IReadonlyBaseModel BaseModel
        {
            get
            {
                PlayerModel player = PlayerModel.GetPlayer(playerId);
                // The player and base are looked up anew on every access rather than cached.
                return player == null ? null : player.GetBaseModel(id);
            }
        }

        /// <summary>
        /// The entities stored on the base now.
        /// </summary>
        public EntityContainer entityContainer
        {
            get
            {
                IReadonlyBaseModel baseModel = BaseModel;
                // With no model, an empty container is returned instead of null.
                return baseModel == null ? new EntityContainer(new Dictionary<EntityType, int>()) : baseModel.BaseResources;
            }
        }

        public int spies
        {
            get
            {
                IReadonlyBaseModel baseModel = BaseModel;
                return baseModel == null ? 0 : baseModel.EntitiesCountOnBase(EntityType.Spy);
            }
        }

        public BuildingInfo getBuildingByType(EntityType type)
        {
            IReadonlyBaseModel baseModel = BaseModel;
            IReadonlyBuildingModel building = baseModel == null ? null : baseModel.GetBuildingByType(type);
            return building == null ? null : new BuildingInfo(building);
        }

        public void Destroy()
        {
            if (starBase != null)
            {
                starBase.Destroy();
                // Cleared so that a second Destroy call does nothing.
                starBase = null;
            }
        }
    }
}
