/*
 * The cloud as the server describes it: the objects of the whole cloud (nebulae and trade
 * stations, OortGetObjects, asked again every cloud update period while monitoring) and the
 * players around the player's own cloud (OortGetData).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Commands.OortCloud;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Services
{
    public class OortService : BaseService<OortService>
    {
        /// <summary>
        /// The share of the cloud sphere's radius at which the bases in their owners' own clouds
        /// are placed.
        /// </summary>
        private const float KuiperBeltShare = 0.9f;

        public static event Action OnOortObjectsUpdated;

        private Dictionary<string, DynamicSectorEntity> _oortObjects = new Dictionary<string, DynamicSectorEntity>();
        private bool _isMonitoring;
        private float _nextUpdateTime;

        /// <summary>
        /// The cloud's objects by type and id.
        /// </summary>
        public Dictionary<string, DynamicSectorEntity> oortObjects
        {
            get { return _oortObjects; }
        }

        /// <summary>
        /// Whether the player's bases are still in the player's own cloud.
        /// </summary>
        public bool isMyOorRadiusIsNube
        {
            get { return ScienceService.instance.isOwnNube; }
        }

        public override void OnLogin()
        {
            base.OnLogin();
            _oortObjects = new Dictionary<string, DynamicSectorEntity>();
            _isMonitoring = false;
        }

        public void startMonitoring()
        {
            _isMonitoring = true;
            _nextUpdateTime = 0f;
        }

        public void stopMonitoring()
        {
            _isMonitoring = false;
        }

        protected override void Update()
        {
            base.Update();
            if (!_isMonitoring || Time.realtimeSinceStartup < _nextUpdateTime)
            {
                return;
            }
            float period = OortCloudConfig.Instance == null ? 0f : OortCloudConfig.Instance.oortUpdateTimeInSeconds;
            _nextUpdateTime = Time.realtimeSinceStartup + Mathf.Max(1f, period);
            OortGetObjects();
        }

        public AsyncToken OortGetData()
        {
            return Command.Execute(new OortGetDataCommand());
        }

        private void OortGetObjects()
        {
            Command.Execute(new OortGetObjectsCommand()).AddResponder<Response>(OnOortObjectsReceived);
        }

        private void OnOortObjectsReceived(Response response)
        {
            var objects = new Dictionary<string, DynamicSectorEntity>();
            foreach (CommandData objectData in response.data.GetArray("data", new ArrayList()))
            {
                DynamicSectorEntity entity = DynamicSectorEntity.Create(objectData);
                if (entity != null)
                {
                    objects[entity.type + "_" + entity.id] = entity;
                }
            }
            _oortObjects = objects;
            if (OnOortObjectsUpdated != null)
            {
                OnOortObjectsUpdated();
            }
        }

        /// <summary>
        /// The radius of the sphere on which the star map places the base.
        /// </summary>
        public float oortRadiusByBase(DiplomacyBaseInfo baseInfo)
        {
            if (baseInfo != null && baseInfo.IsInKuiperBelt)
            {
                return OortUtils.getNotNubesRadius * KuiperBeltShare;
            }
            return OortUtils.getNotNubesRadius;
        }

        /// <summary>
        /// Whether the radar of the own base sees the target base.
        /// </summary>
        public bool isAcceptBasesByRadarRange(ExtendedBaseInfo source, BaseInfo target)
        {
            if (source == null || target == null || PlayerModel.CurrPlayer == null)
            {
                return false;
            }
            IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(source.id);
            if (baseModel == null || baseModel.Starbase == null || baseModel.Starbase.RadarContents == null)
            {
                return false;
            }
            foreach (RadarModel.Hex hex in baseModel.Starbase.RadarContents.Hexes)
            {
                foreach (OortEntityModel item in hex.Items)
                {
                    OortAsteroidModel asteroid = item as OortAsteroidModel;
                    if (asteroid != null && asteroid.AsteroidId == target.id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
