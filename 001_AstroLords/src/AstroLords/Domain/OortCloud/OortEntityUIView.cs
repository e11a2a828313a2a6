/*
 * Shows one Oort cloud entity as a UI panel. If the model is an asteroid with a non-empty owner
 * name, it shows the asteroid subview. If it is explorable or already explored, it shows the
 * explorable subview. Anything else gets a plain description block. Show swaps the observed model
 * and redraws, and later notifications from the model or from OortModel2 selection arrive in
 * UpdateData, which redraws again. A static slot holds the details popup instance: ShowDetails
 * reuses it, creates it once popups are ready, or closes popups when passed null.
 */
using System;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
	public class OortEntityUIView : MonoBehaviour, IObserver
	{
		/// <summary>
		/// Observed model. Show subscribes to it, and it is unsubscribed when Show replaces it or
		/// when the view is disabled.
		/// </summary>
		private OortEntityModel _model;

		[SerializeField]
		private UISprite _ico;
		[SerializeField]
		private UILabel _title;

		[SerializeField]
		private OortAsteroidUIView _asteroidView;
		[SerializeField]
		private OortExplorableUIView _explorableView;

		[SerializeField]
		private GameObject _otherObjectParent;
		[SerializeField]
		private UILabel _otherObjectDescription;
		[SerializeField]
		private GameObject _captureEmptyButtonParent;


		[SerializeField]
		private GameObject _selectionParent;
		private OortModel2 _observable;

		/// <summary>
		/// Shared by every instance of this class. It is set when the details popup is created and
		/// cleared only when that popup's own view is disabled.
		/// </summary>
		private static OortEntityUIView _openedDetailsWindow;

		/// <summary>
		/// The argument is ignored, so any notification from the model or from the selection
		/// sources triggers a full redraw.
		/// </summary>
		public void UpdateData(IObservable data)
		{
			UpdateView();
		}

		public void Show(OortEntityModel model)
		{
			// The old model is unsubscribed before the switch; otherwise it would keep redrawing
			// this view with the new model's data.
			if (_model != null) {
				_model.RemoveObserver (this);
			}

			_model = model;

			if (_model != null) {
				_model.AddObserver (this);
			}

			UpdateView ();
		}

		private void OnEnable() {
			EnableSelection();
		}

		private void OnDisable() {
			if (_model != null) {
				_model.RemoveObserver (this);
			}

			_model = null;

			DisableSelection();

			// List rows leave the static slot alone; only the popup instance itself clears it.
			if (_openedDetailsWindow == this) {
				_openedDetailsWindow = null;
			}
		}

		private void UpdateView() {
			var asteroid = _model as OortAsteroidModel;

			// Owned asteroids take the asteroid branch. An asteroid with a null or empty OwnerName
			// falls through to the generic branch below.
			if (asteroid != null && !string.IsNullOrEmpty(asteroid.OwnerName)) {
				if (_title != null) {
					_title.text = asteroid.BaseModel.name;
				}

				if (_asteroidView != null) {
					_asteroidView.gameObject.SetActive(true);
					_asteroidView.UpdateView(asteroid);
				}

				if (_explorableView != null) {
					_explorableView.gameObject.SetActive(false);
				}
				if (_otherObjectParent != null) {
					_otherObjectParent.SetActive(false);
				}
			} else {
				if (_title != null) {
					_title.text = _model.Title;
				}

				if (_asteroidView != null) {
					_asteroidView.gameObject.SetActive(false);
				}

				if (_model is OortExplorableModel || _model is OortExploredEntity) {
					if (_explorableView != null) {
						_explorableView.gameObject.SetActive(true);
						_explorableView.UpdateView (_model as OortRadarAnchoredModel);
					}
					if (_otherObjectParent != null) {
						_otherObjectParent.SetActive(false);
					}
				} else {
					if (_explorableView != null) {
						_explorableView.gameObject.SetActive(false);
					}
					if (_otherObjectParent != null) {
						_otherObjectParent.SetActive(true);
					}
					if (_otherObjectDescription != null) {
						_otherObjectDescription.text = _model.Description;
					}
					// Here asteroid is non-null only for an asteroid without an owner name, so the
					// capture button appears only for ownerless asteroids.
					if (_captureEmptyButtonParent != null) {
						_captureEmptyButtonParent.SetActive (asteroid != null);
					}
				}
			}
			if (_ico != null) {
				_ico.spriteName = _model.Ico;
			}

			UpdateSelection();
		}

		public void OnHeaderClick() {
			// If the model has a 3D view, that view is selected at Inspection distance and the
			// details popup opens if none is open yet. Without a view, the camera falls back to
			// the Oort distance.
			var view = OortView2.Instance.GetView (_model);
			if (view != null) {
				OortView2.Instance.SetSelectedObject (view, OortCameraController.DistanceState.Inspection);

				if (_openedDetailsWindow == null) {
					ShowDetails(_model);
				}
			} else {
				OortView2.Instance.SetCameraState (OortCameraController.DistanceState.Oort);
			}
		}

		public void OnCaptureEmptyPressed() {
			SendMissionWithCaptainsPopup.Show(MissionType.CAPTURE_EMPTY_ASTEROID, BaseView2.ShownBaseId, (_model as OortAsteroidModel).BaseModel, null);
		}

		#region Selection

		/// <summary>
		/// Only views that have a selection highlight subscribe. The OortModel2 reference is kept
		/// so DisableSelection removes this view from the same instance.
		/// </summary>
		private void EnableSelection() {
			if (_selectionParent == null) {
				return;
			}

			_observable = OortModel2.Instance;

			_observable.AddSelectedHexObserver(this);
			_observable.AddSelectedItemInHexObserver(this);
		}

		private void DisableSelection() {
			if (_selectionParent == null) {
				return;
			}

			if (_observable != null) {
				_observable.RemoveSelectedHexObserver(this);
				_observable.RemoveSelectedItemInHexObserver(this);
			}
		}

		private void UpdateSelection() {
			if (_selectionParent == null) {
				return;
			}

			// Reference comparison: the highlight shows only when this exact model is the selected
			// item in the hex.
			var shouldShow = OortModel2.Instance.SelectedItemInHex == _model;

			_selectionParent.SetActive(shouldShow);
		}

		#endregion

		#region Details window

		/// <summary>
		/// Try to show, if there is no window opened now.
		/// </summary>
		/// <param name="model">OortCloud entity model.</param>
		public static void ShowDetails(OortEntityModel model) {
			if (model != null) {
				if (_openedDetailsWindow == null) {
					GameController.Instance.WaitForPopupsInitedAndCall (() => {
						// Checked again because another call may have created the popup while
						// popup initialization was pending.
						if (_openedDetailsWindow != null) {
							return;
						}

						_openedDetailsWindow = PopUpController.Instance.showPopUp("OortCloud/OortEntityDetailsPopup").GetComponent<OortEntityUIView>();
						_openedDetailsWindow.Show(model);
					});
				} else {
					_openedDetailsWindow.Show(model);
				}
			} else if (_openedDetailsWindow != null) {
				// A null model closes all popups, but only when a details window is currently
				// open.
				PopUpController.Instance.closeAllPopups();
			}
		}

		public void OnClosePressed() {
			// If the entity lies inside the selected radar, the selection returns to the shown
			// base at Radar distance; otherwise the camera zooms out to Oort.
			if (OortView2.Instance.SelectedRadarContains (_model)) {
				OortView2.Instance.SetSelectedObject (OortView2.Instance.ShownBaseView, OortCameraController.DistanceState.Radar);
			} else {
				OortView2.Instance.SetCameraState (OortCameraController.DistanceState.Oort);
			}
			PopUpController.Instance.closePopup();
		}
		#endregion
	}
}
