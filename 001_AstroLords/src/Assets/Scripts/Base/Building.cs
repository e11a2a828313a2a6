/*
 * The scene object of one building of the shown base: it stands on the building's hexes and
 * carries the 3D model of the building's type and upgrade step (a pooled BuildingView), swapping
 * it when the type or step changes, and animates it while a process works on the building.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Player;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace Assets.Scripts.Base
{
    public class Building : MonoBehaviour
    {
        protected BuildingView _model;
        protected long _prevUpdateStatusIcons;
        protected long _updateStatusIconsInterval = 1000;

        private long _buildingId = -1;
        private long _baseId = -1;
        private long _playerId = -1;
        private EntityType _shownType = EntityType.None;
        private int _shownUpgradeInd = -1;

        public long Id
        {
            get { return _buildingId; }
        }

        /// <summary>
        /// The building's 3D model, or the building object while it has none.
        /// </summary>
        public Transform ViewTransform
        {
            get { return _model != null ? _model.transform : transform; }
        }

        public IReadonlyBuildingModel BuildingModel
        {
            get
            {
                PlayerModel player = PlayerModel.GetPlayer(_playerId);
                IReadonlyBaseModel baseModel = player == null ? null : player.GetBaseModel(_baseId);
                return baseModel == null ? null : baseModel.GetBuildingById(_buildingId);
            }
        }

        public EntityType BuildingType
        {
            get
            {
                IReadonlyBuildingModel building = BuildingModel;
                return building == null ? EntityType.None : building.BuildingType;
            }
        }

        protected int Level
        {
            get
            {
                IReadonlyBuildingModel building = BuildingModel;
                return building == null ? 0 : building.Level;
            }
        }

        protected BasesConfig.BaseType ShownBaseType
        {
            get { return BaseView2.ShownBase == null ? BasesConfig.BaseType.NONE : BaseView2.ShownBase.Type; }
        }

        public virtual void InitView(long buildingId, long baseId, long playerId)
        {
            _buildingId = buildingId;
            _baseId = baseId;
            _playerId = playerId;
            name = "Building_" + buildingId;
            Init();
        }

        protected virtual void Init()
        {
            UpdateBuldingInfo();
        }

        /// <summary>
        /// Follows the model: its place, and its 3D model when the type or upgrade step changed.
        /// </summary>
        public virtual void UpdateBuldingInfo()
        {
            IReadonlyBuildingModel building = BuildingModel;
            if (building == null)
            {
                return;
            }
            int upgradeInd = BaseLogic.BuildingConfig.GetUpgradeInd(building.BuildingType, building.Level, ShownBaseType);
            if (_model == null || building.BuildingType != _shownType || upgradeInd != _shownUpgradeInd)
            {
                _shownType = building.BuildingType;
                _shownUpgradeInd = upgradeInd;
                SetBuildingModel();
            }
            DeserializeBuildingPosition();
            AdjustAnimations();
        }

        protected virtual void SetBuildingModel()
        {
            if (_model != null)
            {
                Pool.Instance.Push(_model);
                _model = null;
            }
            _model = BaseResourceContainer.CreateBuildingModelInstance(_shownType, _shownUpgradeInd, 0, false, ShownBaseType);
            if (_model == null)
            {
                return;
            }
            _model.transform.parent = transform;
            _model.transform.localPosition = Vector3.zero;
            _model.transform.localRotation = Quaternion.identity;
            _model.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Stands on the middle of the building's hexes.
        /// </summary>
        protected virtual void DeserializeBuildingPosition()
        {
            IReadonlyBuildingModel building = BuildingModel;
            if (building == null || building.Positions.Length == 0)
            {
                return;
            }
            Vector3 sum = Vector3.zero;
            foreach (HexCoo position in building.Positions)
            {
                sum += HexBuilder.GetLocalPosition(position.Line, position.PositionInLine);
            }
            transform.localPosition = sum / building.Positions.Length;
        }

        /// <summary>
        /// Plays the process animation while a process works on the building, stops it while the
        /// building or the process is paused, and idles otherwise.
        /// </summary>
        protected void AdjustAnimations()
        {
            IReadonlyBuildingModel building = BuildingModel;
            if (_model == null || building == null)
            {
                return;
            }
            IReadonlyConveyorModel process = building.CurrProcessConveyor;
            if (process != null)
            {
                long end = process.EstimatedCompletionTime;
                long start = end - (process.Performance <= 0 ? 0 : process.RequiredPoints / process.Performance);
                _model.PlayAnimation(start, end, process.IsPaused, end);
                return;
            }
            IReadonlySwitchableBuildingModel switchable = building as IReadonlySwitchableBuildingModel;
            _model.Paused = switchable != null && switchable.Paused;
        }

        public void OnProcessFinishedForDeuterium()
        {
            UpdateBuldingInfo();
        }

        protected virtual void Update()
        {
            if (BuildingModel == null)
            {
                return;
            }
            AdjustAnimations();
        }

        // NGUI's camera sends OnClick to the building under the pointer.
        private void OnClick()
        {
            BaseClient.BuildingClicked(_buildingId);
        }

        protected virtual void OnDestroy()
        {
            if (_model != null && Pool.Instance != null)
            {
                Pool.Instance.Push(_model);
            }
            _model = null;
        }
    }
}
