/*
 * Drives one entry in the list of entities inside the selected radar sector. On each data update
 * it sizes the entry according to whether base info applies and toggles selection, avatars and
 * starbase details. It also pushes the entity to the configured listeners, shows the interaction
 * button matching the entity, and re-lays out the parent table on the next frame. The public
 * handlers read the current entity and open the matching screen: the base scene, mission popups,
 * espionage, counter espionage, the info popup or a radar zoom. Handlers that cast the entity with
 * as check the result and return quietly when it is another type.
 */
namespace AstroLords.UI.Oort
{
	using System;
	using System.Collections.Generic;

	using Assets.Scripts.AstroLords.Config;
	using Assets.Scripts.Base.Logic;

	using AstroLords.Domain.Base;
	using AstroLords.Domain.Diplomacy;
	using AstroLords.Domain.Missions;
	using AstroLords.Domain.OortCloud;
	using AstroLords.OortCloud;
	using AstroLords.Player;
	using AstroLords.Services;
	using AstroLords.Tutorial;
	using AstroLords.UI.Diplomacy.Domain;

	using UnityEngine;
	using Object = UnityEngine.Object;

	public class RadarSectorItemObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<SectorEntity>
	{
		
		[SerializeField]
		private GameObject _spriteIcon;
		
		[SerializeField]
		private GameObject _selection;

		[SerializeField]
		private string _functionName;
		
		[SerializeField]
		private List<GameObject> _listeners;

		[SerializeField]
		private BaseObserverBehaviour _baseInfoGO;

		[SerializeField]
		private GameObject[] _interactionButtons;

		/// <summary>
		/// Heights of the tween back for entries with and without the base info panel.
		/// </summary>
		private float _tweenerHeightWithBaseInfo = 160;

		private float _commonTweenerHeight = 70;
		
		[SerializeField]
		private GameObject _tweenerBack;

		[SerializeField]
		private GameObject _starbaseInfoParent;

		[SerializeField]
		private UILabel _cannonsCount;

		[SerializeField]
		private AvatarView _avatar;

		[SerializeField]
		private GameObject _alienAvatarParent;

		protected override void DataHasChanged(string key, SectorEntity data)
		{
			base.DataHasChanged(key, data);

			_starbaseInfoParent.SetActive(data.ShouldShowStarbaseInfo);
			
			// Alien asteroids and entities with a base get the base info panel and the taller
			// back.
			if ((data is AlienAsteroidInfo) || (data is SectorWithBaseEntity))
			{
				_baseInfoGO.gameObject.SetActive(true);
				GameObjectUtils.setYScale(_tweenerBack, _tweenerHeightWithBaseInfo);
			}
			else
			{
				if (_baseInfoGO.gameObject.activeSelf)
				{
					_baseInfoGO.gameObject.SetActive(false);
				}
				
				GameObjectUtils.setYScale(_tweenerBack, _commonTweenerHeight);
			}
			
			if (_selection != null)
			{
				_selection.SetActive(data.isSelected);
			}
			
			foreach (GameObject listener in _listeners)
			{
				SetValueToListener(data, listener);
			}
			
			// Shows only the button whose name equals the sub-popup name for this entity.
			InitInteractionButtons();
			
			TutorialControl tc = GetComponent<TutorialControl>();
			if(tc != null)
				tc.Name = "" + data.type;

			// Entities without a diplomacy base show zero cannons.
			int diplomacyPower = 0;
			if(data != null)
			{
				if(data.DiplomacyBase != null)
				{
					diplomacyPower = data.DiplomacyBase.CannonsCount;
				}
			}

			_cannonsCount.text = diplomacyPower.ToString();

			// The table is re-laid out on the next frame, after the size and visibility changes
			// above.
			MonoBehaviourInstance.ExecuteAtNextFrame(Reposition);

			if(data is SectorWithBaseEntity)
			{
				_avatar.gameObject.SetActive(true);
				_avatar.SetUser((data as SectorWithBaseEntity).baseInfo.relationship.userName);
			}
			else
			{
				_avatar.gameObject.SetActive(false);
			}

			_alienAvatarParent.SetActive(data is AlienAsteroidInfo);
		}
	
		/// <summary>
		/// Runs deferred, so it first uses Unity's overloaded null check to return if this object
		/// has been destroyed meanwhile. It expects the parent to hold an ExtendedUITable and the
		/// grandparent to hold a UIDraggablePanel.
		/// </summary>
		private void Reposition()
		{
			if((this == null)
				|| (transform == null))
			{
				return;
			}

			transform.parent.gameObject.GetComponent<ExtendedUITable>().Reposition();
			transform.parent.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
		}

		private void InitInteractionButtons()
		{
			string hexName = OortUtils.hexSubPopUpByItem(GetData);

			//We don't want to show the "explore" button in our own nube
			hexName = GetData != null &&
					  GetData.type == OortEntityType.USER_ASTEROID &&
					  ScienceService.instance.isOwnNube ? string.Empty : hexName;
			
			foreach (GameObject go in _interactionButtons)
			{
				bool isActive = go.name.Equals(hexName);
				GameObjectUtils.setActive(go, isActive);				
			}
		}
		
		/// <summary>
		/// Refreshes from the current data when a tween ends.
		/// </summary>
		private void OnTweenFinish(UITweener sender)
		{
			UpdateData();
		}
		
		private void OnItemClick()
		{
			// Clicking an entity that is already selected does nothing.
			if (string.IsNullOrEmpty(_functionName) || GetData.isSelected)
			{
				return;
			}
			
			// The same message is sent twice, first with the entity and then with this entry's
			// transform.
			AppFacade.UiSendMessageReceiver.SendMessage(_functionName,
			                                            GetData,
			                                            SendMessageOptions.DontRequireReceiver);
			
			
			AppFacade.UiSendMessageReceiver.SendMessage(_functionName,
			                                            transform,
			                                            SendMessageOptions.DontRequireReceiver);
			
			// After 0.3 s the entity, read again at that moment, is selected in the hex view
			// unless its ind is -1.
			MonoBehaviourInstance.ExecuteAfterDelay(0.3f,
			                                        delegate()
			                                        {
				if(GetData.ind != -1)
				{
					OortView2.Instance.SetSelectedItemInHex(GetData.ind);
				}
			});
		}
		
		
		public void onGotoBaseClick()
		{

			if(!(GetData is SectorWithBaseEntity))
				return;
			
			// The base is selected before the base scene loads.
			BaseModel.SelectBase((GetData as SectorWithBaseEntity).baseInfo.id);
			
			Scene.LoadScene("base", false, false, null);
		}
		
		public void onCreateExploration()
		{
			// Uses the currently shown base and the model's selected sector, not this entry's
			// entity.
			SendMissionWithCyborgsPopup.ShowSendExplorers(BaseView2.ShownBaseId, OortModel.Instance.selectedSector.id);
		}

		public void onTransportLordsClick()
		{
			SectorWithBaseEntity swbe = GetData as SectorWithBaseEntity;

			if(swbe == null)
				return;

			// Allies get a help mission aimed at their base, with their bases listed. Anyone else
			// gets a transport mission between own bases, which needs at least two of them.
			if(swbe.baseInfo.relationship.relationship == DiplomacyRelationship.UNION)
			{
				SendMissionWithCaptainsPopup.Show(
					new MissionAttackPopUpInfo(swbe.baseInfo.relationship.userName,
					                           GoalInfo.HelpGoal,
					                           swbe.baseInfo.relationship.bases,
					                           PlayerType.USER,
					                           null,
					                           swbe.baseInfo)
					);
			}
			else
			{
				if(BasesService.instance.AllUserBases.Count <= 1)
				{
					PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES");
					return;
				}

				// A copy of the own bases serves as the destination list; no target base is given.
				List<BaseInfo> allOwnedBases = new List<BaseInfo>(BasesService.instance.AllUserBases);

				SendMissionWithCaptainsPopup.Show(
					new MissionAttackPopUpInfo(swbe.baseInfo.relationship.userName,
					                           GoalInfo.TransportLordsGoal,
					                           allOwnedBases,
					                           PlayerType.USER,
					                           null,
					                           null)
					);
			}


		}

		public void onShowInfoClick()
		{
			ProfileController.Show((GetData as SectorWithBaseEntity).baseInfo.relationship.userName);
		}

		/// <summary>
		/// Builds a zoomed preview of this entity and shows it in the info popup. Nebulae show the
		/// first LOD and other types the last one. The first child is then scaled by a fixed factor
		/// per entity type, with 3 for any type not listed.
		/// </summary>
		public void onShowLocalInfoClick()
		{
			Transform sectorTitleItem = OortController.Instance.starMapController.zoomedPrefabByItem(GetData);
			
			sectorTitleItem.gameObject.SetActive(true);
			
			OortEntityView oev = sectorTitleItem.GetComponentInChildren<OortEntityView>();
			if(oev != null)
			{
				oev.MarkAsExternalView();
				
				if(GetData.type == OortEntityType.NEBULA)
				{
					oev.UpdateShownLod(0);
				}
				else
				{
					oev.UpdateShownLod(oev.Lods.Count - 1);
				}
			}
			
			float scale = 1;

			switch(GetData.type)
			{
				case OortEntityType.ASTEROID_FRAGMENTS:
				case OortEntityType.SHIP_FRAGMENTS:
				case OortEntityType.SPECIAL_FRAGMENTS:
				case OortEntityType.TRITIUM_BOSS:
					scale = 9;
					break;
				
				case OortEntityType.TRADE_STATION:
					scale = 1.467455f;
					break;

				case OortEntityType.NEBULA:
					scale = 0.154956f;
					break;

				default:
					scale = 3;
					break;
			}


						
			sectorTitleItem.GetChild(0).localScale = Vector3.one * scale;
			
			PopUpController.Instance.showPopUpWithData(
				"OortCloud/InfoPopup",
				new OortInfoPopData(sectorTitleItem, OortGUIView.Instance.uiCamera, GetData));
		}

		public void onContresEspionageClick()
		{
			SectorWithBaseEntity swbe = GetData as SectorWithBaseEntity;
			
			if(swbe == null)
				return;
			
			// For bases in the Kuiper belt an alert is shown instead, naming a required science.
			if(swbe.baseInfo.IsInKuiperBelt)
			{
				PopUpController.Instance.showAlertWithMessageKey("SCIENCE_REQUIRED_astromovement_1");
				return;
			}
			
			// Own bases open counter espionage, allies open the alliance help popup with own and
			// ally bases, and neutral or unrelated players open the spy window. Any other
			// relationship does nothing.
			if(swbe.baseInfo.relationship.relationship == DiplomacyRelationship.OWN)
			{
				DiplomacyController.showCounterEspionageByUserName(swbe.baseInfo.relationship.userName);
			}
			else if(swbe.baseInfo.relationship.relationship == DiplomacyRelationship.UNION)
			{
				PopUpController.Instance.showPopUpWithData("Diplomacy/Unions/contr_espionage_allice_hel_pop_up", new UnionCounterEspionageData(BasesService.instance.AllUserBases,
				                                                                                                                 DiplomacyService.instance.getRelation(swbe.baseInfo.relationship.userName, PlayerType.USER).bases,
				                                                                                                                 swbe.baseInfo.relationship.userName));
			}
			else if(swbe.baseInfo.relationship.relationship == DiplomacyRelationship.NEUTRAL || swbe.baseInfo.relationship.relationship == DiplomacyRelationship.NONE)
			{
				string attackedBaseName = swbe.baseInfo.name;
				
				List<ExtendedBaseInfo> ownUserBases = new List<ExtendedBaseInfo>(BasesService.instance.Bases.Values);

				List<BaseInfo> enemyBasesToSppy = swbe.baseInfo.relationship.bases;

				int indexOfCounterEspionageBase = -1;
				// Linear search by name; the first match wins. Example: [A, B, C] with C clicked
				// becomes [C, B, A]. With no match, the order stays as it was.
				for (int i = 0; i < enemyBasesToSppy.Count; i++)
				{
					if(enemyBasesToSppy[i].name == attackedBaseName)
					{
						indexOfCounterEspionageBase = i;
						break;
					}
				}
				
				//remember the selected base
				if(indexOfCounterEspionageBase != -1)
				{
					//move the selected base to the front
					BaseInfo tmpBase = enemyBasesToSppy[indexOfCounterEspionageBase];
					enemyBasesToSppy[indexOfCounterEspionageBase] = enemyBasesToSppy[0];
					enemyBasesToSppy[0] = tmpBase;
				}
				
				PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window", new SendSpiesPopUpData(MissionType.ESPIONAGE,
				                                                                                                          ownUserBases,
				                                                                                                          swbe.baseInfo.relationship.getUserName,
				                                                                                                          enemyBasesToSppy,
				                                                                                                          null,
				                                                                                                          PlayerType.USER,
				                                                                                                          null));
			}
		}

		public void onEspionageEnemyClick()
		{
			SectorWithBaseEntity swbe = GetData as SectorWithBaseEntity;
			
			if(swbe == null)
				return;
			
			// The as cast passes null when the base is not a WarBaseInfo.
			DiplomacyController.showEspionageByUserName(swbe.baseInfo.relationship.getUserName,
			                                            swbe.baseInfo.relationship.playerType,
			                                            true,
			                                            swbe.baseInfo as WarBaseInfo);
		}

		public void onEspionageAlienClick()
		{
			AlienAsteroidInfo aai = GetData as AlienAsteroidInfo;
			
			if(aai == null)
				return;
			
			DiplomacyController.showEspionageByAlien(aai);
		}
		
		public void onInspectBaseAllyClick()
		{
			SectorWithBaseEntity swbe = GetData as SectorWithBaseEntity;

			if(swbe == null)
				return;

			EspionagePopUpBehaviour.WatchPlayerBase(swbe.baseInfo.relationship.userName, swbe.baseInfo.id);
		}
		
		public void onInspectBaseEnemyClick()
		{
			SectorWithBaseEntity swbe = GetData as SectorWithBaseEntity;
			
			if(swbe == null)
				return;
			
			EspionagePopUpBehaviour.WatchPlayerBase(swbe.baseInfo.relationship.userName, swbe.baseInfo.id);
		}

		public void onAttackEnemyClick()
		{
			SectorWithBaseEntity swbe = GetData as SectorWithBaseEntity;

			if(swbe == null)
				return;

			if(swbe.baseInfo.IsInKuiperBelt)
			{
				PopUpController.Instance.showAlertWithMessageKey("SCIENCE_REQUIRED_astromovement_1");
				return;
			}

			// The default is a plain attack on this base from the current base.
			MissionAttackPopUpInfo missionAttackPopUpInfo = new MissionAttackPopUpInfo(swbe.baseInfo.relationship.getUserName,
			                                                                           PlayerType.USER,
			                                                                           swbe.baseInfo,
			                                                                           BasesService.instance.CurrentBase);

			// Neutral players instead get a robbery aimed at this base, listing all of their
			// diplomacy bases.
			if(swbe.baseInfo.relationship.relationship == DiplomacyRelationship.NEUTRAL)
			{
				List<BaseInfo> bases = ListUtils.convertListTo<BaseInfo>(swbe.baseInfo.relationship.diplomacyBases);
				
				missionAttackPopUpInfo = new MissionAttackPopUpInfo(swbe.baseInfo.relationship.getUserName,
				                                                    GoalInfo.RobberyGoal,
				                                                    bases,
				                                                    PlayerType.USER,
				                                                    BasesService.instance.CurrentBase,
				                                                    swbe.baseInfo);
			}

			SendMissionWithCaptainsPopup.Show(missionAttackPopUpInfo);
		}

		public void onAttackAlienClick()
		{
			AlienAsteroidInfo aai = GetData as AlienAsteroidInfo;

			if(aai == null)
				return;

			// Aliens get a robbery mission listing their diplomacy bases, with the alien player
			// type and no specific target.
			List<BaseInfo> bases = ListUtils.convertListTo<BaseInfo>(aai.baseInfo.relationship.diplomacyBases);

			MissionAttackPopUpInfo om = new MissionAttackPopUpInfo(aai.baseInfo.relationship.getUserName,
			                                                       GoalInfo.RobberyGoal,
			                                                       bases,
			                                                       PlayerType.ALIEN,
			                                                       BasesService.instance.CurrentBase,
			                                                       null);

			SendMissionWithCaptainsPopup.Show(om);
		}

		public void onAttackEmptyAsteroid()
		{
			EmptyAsteroidInfo eai = GetData as EmptyAsteroidInfo;
			
			if(eai == null)
				return;
			
			// Wraps the empty asteroid in a one-element base list for a capture mission, passing
			// the localized asteroid name as the player name.
			EmptyBaseInfo emptyBaseInfo = new EmptyBaseInfo(eai.name,
			                                                eai.id,
			                                                0,
			                                                eai.location);
			
			List<BaseInfo> ebis = new List<BaseInfo>();
			
			ebis.Add(emptyBaseInfo);
			
			MissionAttackPopUpInfo om = new MissionAttackPopUpInfo(AstroLordsLocalization.getValue(eai.name),
			                                                       GoalInfo.CaptureEmptyAsteroid,
			                                                       ebis,
			                                                       PlayerType.USER,
			                                                       BasesService.instance.CurrentBase,
			                                                       null);
			
			SendMissionWithCaptainsPopup.Show(om);
		}

		public void onGotoEmptyBase()
		{
			// Alien asteroids take the AI base path instead.
			if(GetData is AlienAsteroidInfo)
			{
				onGotoAiBase();
				return;
			}

			if(!tryToZoomInAiOrEmptyBase())
			{
				EspionagePopUpBehaviour.WatchEmptyBase();
			}
		}

		/// <summary>
		/// Returns true whenever the radar is shown, and zooms into the selected sector only when
		/// the camera is also near it. Callers fall back to the espionage view only when this
		/// returns false.
		/// </summary>
		private bool tryToZoomInAiOrEmptyBase()
		{
			OortDistanceState oortDistanceState = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>().oortDistanceState;

			if((oortDistanceState & OortDistanceState.ShowRadar) != 0)
			{
				if((oortDistanceState & OortDistanceState.IsCameraNearLocation) != 0)
				{
					OortController.Instance.radarController.onZoomInClick(OortModel.Instance.selectedSector);
				}

				return true;
			}

			return false;
		}

		public void onGotoAiBase()
		{	
			if(!tryToZoomInAiOrEmptyBase())
			{
				// Outside radar mode, the alien base is opened in the espionage view by owner name
				// and base id.
				string userName = (GetData as AlienAsteroidInfo).baseInfo.relationship.getUserName;
				long baseId = (GetData as AlienAsteroidInfo).baseInfo.id;

				EspionagePopUpBehaviour.WatchPlayerBase(userName, baseId);
			}
		}

		public void onTransportationClick()
		{
			// Delegates to the UI controller; this entry's entity is not used.
			OortUiController.Instance.onTransportationClick ();
		}
	}
}
