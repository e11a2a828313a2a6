/*
 * Holds a trade station for the Oort view together with its diplomacy base info, plus a settable
 * drag-orbit camera and serialized offset and radius objects.
 */
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using UnityEngine;

using Assets.Scripts.AstroLords.Config;
using AstroLords.Services;
using AstroLords.Domain;

namespace AstroLords.UI.Oort
{
    public class TradeStationBehaviour : BaseBehaviour
    {
        [SerializeField] private ExtendedTBDragOrbit _dragOrbit;
        [SerializeField] private Vector3 _offset;
        [SerializeField] private GameObject _objStationRadius;
        private TradeStationInfo _tradeStation;
        private DiplomacyBaseInfo _baseInfo;

        public override void Init()
        {
            base.Init();
        }

        public ExtendedTBDragOrbit dragOrbit { set { _dragOrbit = value; } }
        public TradeStationInfo tradeStation
        {
            // Assigning a station converts it with ToBaseInfo at once, so baseInfo always reflects
            // the last station set and is null before any assignment.
            set
            {
                _tradeStation = value;
                _baseInfo = _tradeStation.ToBaseInfo();
            }
        }

        public DiplomacyBaseInfo baseInfo { get { return _baseInfo; } }

    }
}
