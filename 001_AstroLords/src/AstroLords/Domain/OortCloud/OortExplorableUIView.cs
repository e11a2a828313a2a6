/*
 * Shows the exploration state of a radar-anchored entity. It looks for the current player's
 * non-canceled exploration mission from the radar-owning base to the entity's anchor. From that
 * mission it derives a status and fills the sent, lost and found widgets from the mission result.
 * While enabled it observes the player's mission list and redraws with the last model it was
 * given. When the shown base's radar no longer contains the model, it closes the popup and moves
 * the camera selection to the explored item or to the base.
 */
using System;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
	public class OortExplorableUIView : MonoBehaviour, IObserver {
		/// <summary>
		/// Member names are formatted into the localization key for the status text, so renaming a
		/// member changes the key that is looked up.
		/// </summary>
		enum ExplorationStatus {
			NotExplored,
			ExplorationMovingForward,
			ExplorationMovingBackward,
			Explored
		}

		[SerializeField]
		private UILabel _description;

		[SerializeField]
		private GameObject _sendButton;

		[SerializeField]
		private UILabel _status;

		[SerializeField]
		private GameObject _sentParent;
		[SerializeField]
		private UILabel _sentCount;
		[SerializeField]
		private GameObject _lostParent;
		[SerializeField]
		private UILabel _lostCount;

		[SerializeField]
		private GameObject _foundNormalParent;
		[SerializeField]
		private UISprite _foundNormalIco;
		[SerializeField]
		private UILabel _foundNormalCount;
		[SerializeField]
		private GameObject _foundCardParent;
		[SerializeField]
		private StorageSlotView _foundCard;
		[SerializeField]
		private GameObject _foundNothingParent;

		/// <summary>
		/// Last model passed to UpdateView. It stays null until the first call, so mission
		/// notifications that arrive before then are ignored.
		/// </summary>
		private OortRadarAnchoredModel _model;

		void IObserver.UpdateData (IObservable data)
		{
			if (_model != null) {
				UpdateView (_model);
			}
		}

		private void OnEnable() {
			PlayerModel.CurrPlayer.Missions.AddObserver (this);
		}

		private void OnDisable() {
			PlayerModel.CurrPlayer.Missions.RemoveObserver (this);
		}

		public void UpdateView(OortRadarAnchoredModel model) {
			_model = model;

			ExplorationMissionInfo explorationInfo = null;

			var radarOwnerId = OortView2.Instance.RadarOwningBaseId;
			// The first matching mission wins. Missions of other types, missions from other bases
			// or to other anchors, and canceled missions are skipped.
			foreach (var i in PlayerModel.CurrPlayer.Missions.getMissions) {
				var explorationMission = i as ExplorationMissionInfo;
				if (explorationMission == null ||
				   explorationMission.source.id != radarOwnerId ||
				   explorationMission.destination.id != model.Anchor.Id ||
				   explorationMission.canceled) {
					continue;
				}

				explorationInfo = explorationMission;
				break;
			}

			_description.text = model.Description;

			// With no mission, the status is NotExplored while the model is still an
			// OortExplorableModel and Explored otherwise. With a mission, isMovingToDestination
			// chooses forward or backward.
			var status = ExplorationStatus.NotExplored;
			if (explorationInfo == null) {
				if (model is OortExplorableModel) {
					status = ExplorationStatus.NotExplored;
				} else {
					status = ExplorationStatus.Explored;
				}
			} else if (explorationInfo.isMovingToDestination) {
				status = ExplorationStatus.ExplorationMovingForward;
			} else {
				status = ExplorationStatus.ExplorationMovingBackward;
			}

			_status.text = AstroLordsLocalization.getFormat ("OORT_EXPLORABLE_STATUS_{0}_TITLE", status.ToString());

			_sendButton.SetActive (status == ExplorationStatus.NotExplored);

			// Without a mission, every detail block is hidden and the method returns early, so the
			// radar check at the end is skipped.
			if (explorationInfo == null) {
				_sentParent.SetActive (false);

				_lostParent.SetActive (false);

				_foundNormalParent.SetActive (false);
				_foundCardParent.SetActive (false);
				_foundNothingParent.SetActive (false);
				return;
			}

			_sentParent.SetActive (true);
			_sentCount.text = explorationInfo.pilots.ToString ();


			// The lost-pilot block appears only once the mission has a result.
			_lostParent.SetActive (explorationInfo.result != null);

			if (explorationInfo.result == null) {
				_foundCardParent.SetActive (false);
				_foundNormalParent.SetActive (false);
				_foundNothingParent.SetActive (false);
			} else {

				// A Surprise takes precedence. The card slot shows a surprise lot instead of the
				// first identifiable, and the resource block is suppressed unless the result is an
				// alien or empty asteroid.
				var hasSurprise = explorationInfo.result.resources != null && explorationInfo.result.resources.GetQuantityInEntityType (EntityType.Surprise) > 0;

				// Lost pilots are the pilots sent minus the remaining pilots. For example, 10 sent
				// and 7 remaining shows 3.
				_lostCount.text = (explorationInfo.pilots - explorationInfo.result.remainingPilots).ToString ();

				_foundNothingParent.SetActive (explorationInfo.result.type == OortEntityType.NOTHING);

				// && binds tighter than ||, so the card shows when the identifiables list is
				// non-empty, or when there is a surprise.
				_foundCardParent.SetActive (explorationInfo.result.Identifiables != null && explorationInfo.result.Identifiables.Count > 0 || hasSurprise);
				if (_foundCardParent.activeSelf) {
					ShopIdentifiableLot lot;

					if (!hasSurprise) {
						lot = new ShopCardLot (explorationInfo.result.Identifiables [0], false);
					} else {
						lot = new ShopSurprizeLot (false);
					}
					_foundCard.Init (lot, false, null, null);
				}

				// The resource block shows when resources are non-empty and there is no surprise,
				// or when the result is an alien or empty asteroid.
				_foundNormalParent.SetActive (explorationInfo.result.resources != null && explorationInfo.result.resources.Quantities.Count > 0 && !hasSurprise || explorationInfo.result.type == OortEntityType.ALIEN_ASTEROID || explorationInfo.result.type == OortEntityType.EMPTY_ASTEROID);

				if (explorationInfo.result.type == OortEntityType.ALIEN_ASTEROID) {
					_foundNormalIco.spriteName = AtlasManager.GetBaseIconPicName (BasesConfig.BaseType.ALIEN);

					_foundNormalCount.text = DiplomacyService.GetBaseTitle(explorationInfo.result.AlienName);
				} else if (explorationInfo.result.type == OortEntityType.EMPTY_ASTEROID) {
					_foundNormalIco.spriteName = AtlasManager.GetBaseIconPicName (BasesConfig.BaseType.EMPTY);

					_foundNormalCount.text = CaptureEmptyAsteroidInfo.LocalizedEmptyAsteroidName;
				} else if (explorationInfo.result.resources != null) {
					// For plain resources, the icon and count come from the resource set's
					// single-key helpers.
					var type = explorationInfo.result.resources.ReturnQuantityTypeIfOneKey ();
					var count = explorationInfo.result.resources.ReturnQuantityIfOneKey ();
					_foundNormalIco.spriteName = AtlasManager.GetEntityPicName (type, true);
					_foundNormalCount.text = count.ToString ();
				}
			}

			// Once the shown base's radar no longer contains this model, the popup closes. If the
			// radar cell with the same anchor id has an explored item, the camera inspects it;
			// otherwise it selects the shown base at Radar distance.
			if (BaseView2.ShownBase != null && BaseView2.ShownBase.Starbase != null && !BaseView2.ShownBase.Starbase.RadarContents.Contains (_model)) {
				var currentRadarCell = BaseView2.ShownBase.Starbase.RadarContents.GetHexById (_model.Anchor.Id);

				OortExploredEntity exploredModel = null;
				if (currentRadarCell != null) {
					exploredModel = currentRadarCell.GetExploredItem ();
				}

				PopUpController.Instance.closePopup ();
				if (exploredModel == null) {
					OortView2.Instance.SetSelectedObject (OortView2.Instance.GetView (BaseView2.ShownBase.Owner.Name, BaseView2.ShownBase.Id), OortCameraController.DistanceState.Radar);
				} else {
					OortView2.Instance.SetSelectedObject (OortView2.Instance.GetView (exploredModel), OortCameraController.DistanceState.Inspection);
				}
			}
		}

		public void OnSendPressed() {
			// Explorers are sent from the radar-owning base to this entity's anchor, the same pair
			// the mission lookup matches on.
			SendMissionWithCyborgsPopup.ShowSendExplorers(OortView2.Instance.RadarOwningBaseId, _model.Anchor.Id);
		}
	}
}
