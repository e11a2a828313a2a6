/*
 * Holds the state of the send-spies popup: the source base chosen from the player's bases, the
 * target player and base, how many spies to send, and timing and price figures read from
 * MissionConfig. The constructor fills the base lists through their property setters, and those
 * setters pick defaults. The source base becomes the one currently shown in BaseView2. The target
 * base becomes the first candidate only when none was passed in. Assigning current later resets
 * the spy count to half of that base's spies and checks its starbase, but the bases setter sets
 * the source base without those side effects.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Diplomacy.Domain;
using MissionDestinationBaseInfo = AstroLords.Domain.Missions.MissionDestinationBaseInfo;
using UnityEngine;

namespace AstroLords.UI.Diplomacy.Domain
{
    public class SendSpiesPopUpData: ISendMessageReceiver
    {
        public readonly MissionType type;
        public MissionDestinationBaseInfo destination;

        private List<ExtendedBaseInfo> _bases;
        private ExtendedBaseInfo _current;

        private List<BaseInfo> _destinationBases;
        
        private int _sentSpies;

        private GameObject _sendMessageReceiver;
        
        public SendSpiesPopUpData(MissionType type, List<ExtendedBaseInfo> bases = null, string userName = null, List<BaseInfo> destinationBases = null, GameObject sendMessageReceiver = null, PlayerType playerType = PlayerType.USER, BaseInfo destinationBase = null)
        {
            this.type = type;

            this.bases = bases;
            destination = new MissionDestinationBaseInfo(userName);
            destination.destinationBase = destinationBase;
            destination.playerType = playerType;
            // Must come after destination is created, because the destinationBases setter reads
            // destination.destinationBase.
            this.destinationBases = destinationBases;
            this._sendMessageReceiver = sendMessageReceiver;
        }

        public List<ExtendedBaseInfo> bases
        {
            get
            {
                return _bases;
            }

            set
            {
                _bases = value;
                
                if (value == null)
                    return;
                
                // Finds the base shown in BaseView2. If ids repeat, the last match wins. If
                // nothing matches, index stays 0 and the first base is used, so a non-null list
                // must hold at least one base.
                var baseId = BaseView2.ShownBaseId;
                var index = 0;
                for (var i = 0 ; i < _bases.Count; i++)
                {
                    if (_bases[i].id == baseId)
                    {
                        index = i;
                    }
                }
                
                // Writes _current directly rather than through current, so sentSpies is not preset
                // and no starbase alert can appear here.
                _current = _bases[index];
            }
        }

        public List<BaseInfo> destinationBases
        {
            get
            {
                return _destinationBases;
            }

            set
            {
                _destinationBases = value;
                
                // A target base passed to the constructor is kept. Otherwise the first candidate
                // is taken, so a non-null list must not be empty.
                if (value == null || destination.destinationBase != null)
                    return;
                
                destination.destinationBase = _destinationBases[0];
            }
        }

        public ExtendedBaseInfo current
        {
            get
            {
                return _current;
            }

            set
            {
                // _current is assigned first because the sentSpies setter clamps against
                // current.spies. Example: a base with 6 spies presets RoundToInt(3.0) = 3 spies to
                // send.
                _current = value;
                sentSpies = Mathf.RoundToInt(_current.spies * 0.5f);
                
                var bm = PlayerModel.CurrPlayer.GetBaseModel(_current.id);
                
                // The selection is kept even when the starbase is disabled; only an alert is
                // shown. In the oortCloud scene the asteroid panel also follows the new base.
                if (bm.Starbase.Enabled)
                {
                    if (Scene.CurrentSceneName == "oortCloud")
                    {
                        AsteroidSelectionPanelView.SetSelectedEntity(bm.OortModel);
                    }
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("STARBASE_DISABLED");
                }
            }
        }

        public int AcceleratePrice
        {
            get
            {
                // Looks the price up by this popup's mission type; a type missing from the
                // dictionary throws KeyNotFoundException.
                return ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[this.type];
            }
        }

        public DateTime getArrivalDateTime
        {
            get { return AppUtils.dateByTimestampWithoutZone(arrivalDate); }
        }
        
        public DateTime getAcceleratedArrivalDateTime
        {
            get { return AppUtils.dateByTimestampWithoutZone(accelerated); }
        }

        public string missionId
        {
            get; set;

        }

        public long accelerated
        {
            get; set;
        }
        
        public long arrivalDate
        {
            get;set;
        }

        public int sentSpies
        {
            get
            {
                return _sentSpies;
            }

            set
            {
                // Keeps the count between 0 and the spies on the current base, so current must be
                // set before any assignment here.
                _sentSpies = Mathf.Clamp(value, 0, current.spies);   
            }
        }

        public string destinationKey
        {
            // Gives an empty string when there is no destination, otherwise the text of its
            // commandData.
            get { return destination == null ? string.Empty : destination.commandData.ToString(); }
        }

        public GameObject receiver
        {
            get { return _sendMessageReceiver; }
        }

        private long travelingTime
        {
            // Converts the configured minutes to milliseconds: 30 minutes gives 30 * 60 * 1000 =
            // 1,800,000.
            get { return ConfigController.Instance.getConfig<MissionConfig>().pirateRaidMissionArrivalTimeInMinutes * 60 * 1000; }
        }

        public DateTime TravelingTime
        {
            get { return AppUtils.dateByTimestampWithoutZone(travelingTime); }
        }

        public DateTime AcceleratedTravelingTime
        {
            get
            {
                // Scales the travel time by the PIRATE_RAID acceleration multiplier, then raises
                // the result to at least the configured ESPIONAGE minimum arrival time. Example:
                // 1,800,000 ms with a multiplier of 0.5 gives 900,000 ms, unless the minimum is
                // larger.
                var acceleratedTime =
                    ConfigController
                        .Instance
                        .getConfig<MissionConfig>()
                        .missionTypeToArrivalTimeAccelerationMultiplier[MissionType.PIRATE_RAID] * travelingTime;

                var time =
                    (long)
                    Mathf.Clamp(acceleratedTime,
                        ConfigController
                            .Instance
                            .getConfig<MissionConfig>()
                            .GetMinArrivalTime(MissionType.ESPIONAGE),
                        long.MaxValue);

                return AppUtils.dateByTimestampWithoutZone(time);
            }
        }
    }
}
