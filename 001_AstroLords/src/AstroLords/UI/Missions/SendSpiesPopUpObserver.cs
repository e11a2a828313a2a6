/*
 * Drives the popup that sends spies on espionage or pirate raid missions, either normally or
 * accelerated for deuterium. Clicks pass science, spy count and confirmation checks before
 * createMission runs. createMission sends pirate raids directly and routes espionage through the
 * static SendSpies, which checks radar range and aggression and asks for the out-of-radar price
 * when needed. DataHasChanged loads missing base lists once per opening and recalculates the
 * normal and accelerated travel durations.
 */
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Diplomacy.Domain;
using AstroLords.UI.Premium;

using System;
using System.Collections.Generic;

namespace AstroLords.UI.Missions
{
    public struct GetTravellingData
	{
		public long accelerated;
		public long regular;
		
		public GetTravellingData(long accelerated, long regular)
		{
			this.accelerated = accelerated;
			this.regular = regular;
		}
	}
	
	
	public class SendSpiesPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<SendSpiesPopUpData>
	{
		
		

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _footer;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _content;

		/// <summary>
		/// Both flags are set again on every enable, so DataHasChanged fetches each base list at
		/// most once per opening of the popup.
		/// </summary>
		private bool _isNeedSourceBases;
		
		private bool _isNeedDestinationBases;

		[UnityEngine.SerializeField]
		private WaitingArrowWithBlackout _sendSpiesWaiting;

		[UnityEngine.SerializeField]
		private WaitingArrowWithBlackout _teleportSpiesWaiting;
		
		[UnityEngine.SerializeField]
		private UIInput _spiesInput;


		public override void OnEnable ()
		{
			_teleportSpiesWaiting.Hide();
			_sendSpiesWaiting.Hide();
			base.OnEnable ();
			
			_isNeedSourceBases = true;
			_isNeedDestinationBases = true;
		}
		
		public override void OnDisable ()
		{
			base.OnDisable ();
		}
		
		private void createMission(SendSpiesPopUpData data, bool isAccelerated)
		{
			createMission(data, isAccelerated, false);
		}
		
		private void createMission(SendSpiesPopUpData data, bool isAccelerated, bool outOfRadarRangeConfirmed)
		{
            if (data.type == MissionType.PIRATE_RAID)
            {
                // Two popups are closed before the raid request goes out, and the callback hides
                // the waiting arrows whatever the result.
                PopUpController.Instance.closePopup();
                PopUpController.Instance.closePopup();

                PlayerModel.CurrPlayer.Missions.createPirateRaid(data.current.id, data.sentSpies, isAccelerated, delegate (MissionInfo mission)
                {
                    _sendSpiesWaiting.Hide();
                    _teleportSpiesWaiting.Hide();
                });
            }
            else
            {
                // For espionage the popup closes only when a mission was created; on refusal or
                // failure it stays open with the arrows hidden.
                SendSpies(data, isAccelerated, outOfRadarRangeConfirmed, delegate (bool success)
                {
                    if (success)
                    {
                        PopUpController.Instance.closePopup();
                    }
                    _sendSpiesWaiting.Hide();
                    _teleportSpiesWaiting.Hide();
                });
            }
		}
		
		/// <summary>
		/// Sends spies from outside the popup. It builds espionage data with the diplomacy base as
		/// the single destination and the player's extended bases as sources, then runs the same
		/// checks the popup uses.
		/// </summary>
		public static void SendSpies(long sourceBase, int spies, DiplomacyBaseInfo destination, bool accelerated, System.Action<bool> onResponse)
		{
			SendSpiesPopUpData data = new SendSpiesPopUpData(MissionType.ESPIONAGE, BasesService.instance.ExtendedBases, destination.relationship.userName, new List<BaseInfo> { destination }, null, DiplomacyService.GetPlayerTypeFromName(destination.relationship.userName), destination);

			foreach (var sourceBaseInfo in data.bases)
			{
				if (sourceBaseInfo.id == sourceBase)
				{
					data.current = sourceBaseInfo;
					break;
				}
			}
			data.sentSpies = spies;
			SendSpies(data, accelerated, false, onResponse);
		}
		
		/// <summary>
		/// onResponse gets true only when the service returns a mission; every refusal path reports
		/// false, and a null callback is allowed.
		/// </summary>
		private static void SendSpies(SendSpiesPopUpData data, bool isAccelerated, bool outOfRadarRangeConfirmed, System.Action<bool> onResponse)
		{
			bool inRadarRange;
			var asteroid = PlayerModel.CurrPlayer.GetBaseModel(data.current.id);
			OortEntityType asteroidType = OortAsteroidModel.GetAsteroidType(PlayerModel.GetPlayerAddIfNotExists(data.destination.originalUserName));
			OortAsteroidModel model = new OortAsteroidModel(asteroidType, data.destination.originalUserName, data.destination.destinationBase.id, String.Empty);

			// The target counts as in range when the source starbase's radar has a hex containing
			// a model of the destination asteroid, built from its owner and base id.
			inRadarRange = asteroid.Starbase.RadarContents.GetHexContainingItem(model) != null;

			bool youInAgression = DiplomacyService.instance.IsInAgression(data.destination.username);
			bool canPerformEspionage = youInAgression || inRadarRange;
			
			// Out of range and not yet confirmed: the player is asked to pay the out-of-radar
			// price. A confirmation re-enters this method with the flag set, so this branch is
			// skipped the second time.
			if(!canPerformEspionage && !outOfRadarRangeConfirmed)
			{
				SpendingConfirmationPopup.Show(confirmed =>
				{
					if (!confirmed)
					{
						if (onResponse != null)
						{
							onResponse.Invoke(false);
						}
						return;
					}

					SendSpies(data, isAccelerated, true, onResponse);
				}, AstroLordsLocalization.getValue("SEND_SPIES_OUT_OF_RADAR"), MissionConfig.Instance.espionageMissionSendOutRadarRangePrice);
				return;
			} 
			
			// This runs before the spy count checks, so the time is recorded even if those checks
			// then refuse the send.
			DiplomacyService.instance.updateLastEspionageTime(data.destination);
			
			if(data.sentSpies == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("CANT_SEND_0_SPIES");
				if (onResponse != null)
				{
					onResponse.Invoke(false);
				}
				return;
			}

			int afterSpoiling = SpoilingController.PreSpoil(data.sentSpies, EntityType.Spy, data.current.id);
			
			// A PreSpoil result of zero refuses the send with its own alert. Any other result lets
			// the original count go to the service.
			if(afterSpoiling == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("SPIES_PRESPOILED");
				if (onResponse != null)
				{
					onResponse.Invoke(false);
				}
				return;
			}
			
			// Sends in range or during aggression use the regular request. The out-of-radar
			// request is reached only after confirmation.
			if(canPerformEspionage)
			{
				PlayerModel.CurrPlayer.Missions.createEspionage(data.current.id, data.sentSpies, isAccelerated, data.destination, delegate (MissionInfo mission)
				{
					if (onResponse != null)
					{
						onResponse.Invoke(mission != null);
					}
				});
			}
			else
			{
				PlayerModel.CurrPlayer.Missions.createEspionageOutOfRadarRange(data.current.id, data.sentSpies, isAccelerated, data.destination, delegate (MissionInfo mission)
				{
					if (onResponse != null)
					{
						onResponse.Invoke(mission != null);
					}
				});
			}
		}
		
		public void onSendSpiesPopUpClick(SendSpiesPopUpData data)
		{
			// Sending requires the asteroid movement science at the configured level; without it
			// only an alert shows.
			if (!BaseService<ScienceService>.instance.Storage.IsScienceStudied(OortCloudConfig.Instance.scienceRequirementForAsteroidMovement.name, OortCloudConfig.Instance.scienceRequirementForAsteroidMovement.level))
			{
				PopUpController.Instance.showAlertWithMessageKey("SCIENCE_REQUIRED_astromovement_1");
				return;
			} 
			
			if(data.sentSpies == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("CANT_SEND_PIRATE_RAID_WITH_0_SPIES");
				return;
			}
			
			// The send arrow shows only when isAcceptToSendSpies allows it, but createMission runs
			// either way.
			if (SpyTeleportConfirmationPopUpObserver.isAcceptToSendSpies(data.destination, data.type))
			{
				_sendSpiesWaiting.ShowWaiting();
			}
			
			createMission(data, false);
			
		}
		
		public void onTeleportSpiesPopUpClick(SendSpiesPopUpData data)
		{
			if (SendMissionWithCaptainsPopup.ShowCantAccelerateMinDurationIfNeeded(data.arrivalDate, data.type))
			{
				return;
			}
			
			int premiumCost = ConfigController.Instance.getConfig<MissionConfig>().accelerateMissionPremiumService(data.type, data, gameObject).deuterium;
			
			if (SpyTeleportConfirmationPopUpObserver.isAcceptToSendSpies(data.destination, data.type))
			{
				SpendingConfirmationPopup.Show(confirmed =>
				{
					onOneTimePremiumAcceptClick(data, confirmed, false);
				}, AstroLordsLocalization.getValue("ACCELERATE_MISSION"), premiumCost, CurrencyType.DEUTERIUM);
			}
			else
			{
				// Here the confirmation lists deuterium plus every quantity of the out-of-radar
				// price in one container. It passes true on, so SendSpies won't ask about the
				// radar again.
				var container = new AstroLords.Domain.EntityContainer(false);
				container.Add(EntityType.Deuterium, premiumCost);
				
				var additionalCost = ConfigController.Instance.getConfig<MissionConfig>().espionageMissionSendOutRadarRangePrice.Quantities;
				
				foreach (var research in additionalCost)
				{
					container.Add(research.Key, research.Value);
				}
				
				SpendingConfirmationPopup.Show(confirmed =>
				{
					onOneTimePremiumAcceptClick(data, confirmed, true);
				}, AstroLordsLocalization.getValue("ACCELERATE_SPY_MISSION_OUT_OF_RADAR_QUESTION"), container);
			}
		}
		
		public void onOneTimePremiumAcceptClick(SendSpiesPopUpData data, bool confirmed, bool outOfRadarRangeConfirmed)
		{
			if(!confirmed)
			{
				return;
			}
			
			_teleportSpiesWaiting.ShowWaiting();
			createMission(data, true, outOfRadarRangeConfirmed);
		}
		
		public void onOneTimePremiumCancelClick(OneTimePremiumPopUpData data)
		{
			// Cancel from the premium popup closes a popup only when its payload is send-spies
			// data.
			if((data.data is SendSpiesPopUpData) == false)
			{
				return;
			}
			
			PopUpController.Instance.closePopup();
		}
		
		public void OnSliderIncrease()
		{
			if (GetData == null) { return; }
			// Each slider step changes the count by exactly one and pushes the data back through
			// UpdateData.
			GetData.sentSpies++;
			UpdateData();
		}
		
		public void OnSliderDecrease()
		{
			if (GetData == null) { return; }
			GetData.sentSpies--;
			UpdateData();
		}

		/// <summary>
		/// Applies a count that parses, and either way rewrites the field from the stored count:
		/// typing abc while 5 spies are set puts 5 back.
		/// </summary>
		public void OnSendSpiesInput(string spiesCount)
		{
			int res = 0;
			if (int.TryParse(spiesCount, out res))
			{
				GetData.sentSpies = res;
				UpdateData();
			}

			_spiesInput.text = GetData.sentSpies.ToString();
		}

		public void OnInputChanged()
		{
			int temp;
			if (!int.TryParse(_spiesInput.text, out temp))
			{
				return;
			}
			GetData.sentSpies = temp;
			UpdateData();
		}
		
		protected override void DataHasChanged(string key, SendSpiesPopUpData data)
		{
			base.DataHasChanged(key, data);
			
			// Content shows only when there is a source base; espionage also needs a destination
			// base and the destination list.
			bool show = data != null && null != data.current;
			if(show && data.type == MissionType.ESPIONAGE)
			{
				show = show && (data.destination.destinationBase != null) && (null != data.destinationBases);
			}
			GameObjectUtils.setActive(_content, show);
			GameObjectUtils.setActive(_footer, show);
			if (data == null)
			{
				return;
			}

			bool needUpdateData = false;
			
			// Incomplete data loads the missing lists instead: source bases from the bases service
			// and, for espionage, the destination bases open to the target player. It then pushes
			// the data back through UpdateData.
			if(!show)
			{
				// Popup wasn't inited last time
				if(_isNeedSourceBases && GetData.bases == null)
				{
					needUpdateData = true;
					_isNeedSourceBases = false;
					GetData.bases = new List<ExtendedBaseInfo>(BasesService.instance.Bases.Values);
				}
				
				if (_isNeedDestinationBases && GetData.destinationBases == null && GetData.type == MissionType.ESPIONAGE)
				{
					needUpdateData = true;
					_isNeedDestinationBases = false;
					GetData.destinationBases = DiplomacyService.instance.getAvailableDestinationBases(GetData.destination.username, GetData.destination.playerType);
				}
				if(needUpdateData)
				{
					UpdateData();
				}
				return;
			}

            IReadonlyOortLocationModel destinationLocation;
            if (data.destination.destinationBase == null)
            {
                destinationLocation = new OortLocationModel(0, 0);
            }
            else
            {
                destinationLocation = data.destination.destinationBase.Location;
            }

            long travellingTime;
			long microchipsConsumptionMultiplier;
            long travellingTimeAccelerated;
            
            // The first call gives the normal travel time, stored as arrivalDate. The second call,
            // with acceleration on, gives the accelerated time in its first out value, stored as
            // accelerated.
            MissionPriceCalculator.GetMissionPrice(data.current.id, destinationLocation, GetData.type, null, false, out travellingTime, out microchipsConsumptionMultiplier); // Min duration calculation
            MissionPriceCalculator.GetMissionPrice(data.current.id, destinationLocation, GetData.type, null, true, out travellingTimeAccelerated, out microchipsConsumptionMultiplier); // Accelerated duration calculation
			
			GetData.accelerated = travellingTimeAccelerated;
			GetData.arrivalDate = travellingTime;
			SetValueToListener(data, this.gameObject);
		}

		private string keyBySendSpiesData(SendSpiesPopUpData data)
		{
			// Joins type, source base id, destination user and destination base id with
			// underscores, for example ESPIONAGE_12_name_34.
			return data.type + "_" + data.current.id    + "_" + data.destination.username   + "_" + data.destination.destinationBase.id;
		}
	}
}
