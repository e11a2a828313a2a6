/*
 * Models the explorer-sending popup for one radar sector and source base. The pilot count starts
 * at about half the base's pilots and is then kept between zero and the current pilot total. Cargo
 * capacity and loss chance are recomputed from that count on every read, using per-explorer values
 * copied from the mission config at construction. Arrival times are set from outside, and the
 * acceleration price is read from the config each time.
 */
using AstroLords.Player;
using AstroLords.Domain.Missions;
using AstroLords.Configs;
using AstroLords.UI.Premium;
using AstroLords.Domain.OortCloud;

namespace AstroLords.UI.Missions
{
    using System;

    using Base;

    using Configs;

    using UnityEngine;

    public class SendExplorersPopUpData : ISendMessageReceiver
    {
        public int totalPilots
        {
            get
            {
                return PlayerModel.CurrPlayer.GetBaseModel(_baseId).EntitiesCountOnBase(EntityType.Pilot);
            }
        }

        public int sentPilots
        {
            get
            {
                return _sentPilots;
            }
            set
            {
                // Clamped against the live pilot count: setting 150 with 120 pilots stores 120,
                // and setting -1 stores 0.
                _sentPilots = Mathf.Clamp(value, 0, totalPilots);
            }
        }

        public long MineralsCapacity
        {
            get
            {
                // Widened to long before multiplying, so the product can't overflow int.
                return (long)_mineralsCapacityPerExplorer * sentPilots;
            }
        }

        public long MicrochipsCapacity
        {
            get
            {
                return (long)_microchipsCapacityPerExplorer * sentPilots;
            }
        }

        public int chanceOfDeath
        {
            get
            {
                // Worst-case losses as a share of pilots sent, capped at 99. Three of 10 gives 30,
                // and three of 2 gives 150, capped to 99. With no pilots and a positive maximum,
                // the division yields infinity, which is also capped to 99.
                return Mathf.FloorToInt(Mathf.Clamp((float)_maxLostPilots / ((float)sentPilots) * 100, 0, 99));
            }
        }

        public DateTime arrivalDateTime { get; set; }

        public DateTime acceleratedArrivalDateTime { get; set; }

        public int AcceleratePrice
        {
            get
            {
                return ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[MissionType.EXPLORATION];
            }
        }

        public readonly RadarSectorInfo sector;

        public readonly long _baseId;

        private readonly int _maxLostPilots;

        private readonly int _mineralsCapacityPerExplorer;

        private readonly int _microchipsCapacityPerExplorer;

        private int _sentPilots;

        public SendExplorersPopUpData(RadarSectorInfo sector, long baseId, GameObject sendMessageReceiver = null)
        {
            this.sector = sector;
            _baseId = baseId;
            // Writes the field directly, so the clamp is skipped. Mathf.RoundToInt rounds halves
            // to even, so 5 pilots start at 2 and 7 start at 4.
            _sentPilots = Mathf.RoundToInt(totalPilots * 0.5f);

            var config = ConfigController.Instance.getConfig<MissionConfig>();
            _maxLostPilots = config.maxLostPilots;
            _mineralsCapacityPerExplorer = config.mineralsCapacityPerExplorer;
            _microchipsCapacityPerExplorer = config.microchipsCapacityPerExplorer;

            _sendMessageReceiver = sendMessageReceiver;
        }

        private GameObject _sendMessageReceiver;
        public GameObject receiver
        {
            get { return _sendMessageReceiver; }
        }
    }
}
