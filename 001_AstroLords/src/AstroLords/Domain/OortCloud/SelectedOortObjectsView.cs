/*
 * Lists the entities of the selected radar hex, or the single selected 3D object, and drives the
 * details popup. While enabled it publishes itself as Instance, observes OortModel2 hex and item
 * selection, and listens for camera state changes, hiding its lists at Oort distance. On mobile,
 * UpdateView rebuilds the rows as OortEntityUIView copies of a template and opens details only at
 * Inspection distance. On desktop it builds a RadarSectorInfo for the OortController model and
 * opens or collapses the list sections.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.UI;
using AstroLords.UI.Oort;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
	public class SelectedOortObjectsView : MonoBehaviour, IObserver
	{
		public static SelectedOortObjectsView Instance {
			get;
			private set;
		}

		private OortModel2 _observedModel;

		/// <summary>
		/// Kept parallel to _selectedItems: after AdjustViewsCount, row i shows item i.
		/// </summary>
		private List<OortEntityUIView> _shownItems = new List<OortEntityUIView>();
		private List<OortEntityModel> _selectedItems = new List<OortEntityModel>();

		/// <summary>
		/// Last shown hex index. The desktop path compares it with the current index to detect a
		/// change of sector.
		/// </summary>
		private int _shownInd;

		void IObserver.UpdateData(IObservable data)
		{
			UpdateView();
		}

		[SerializeField]
		private GameObject _sectorIndParent;
		[SerializeField]
		private UILabel _sectorInd;

		[SerializeField]
		private UIGrid _itemsGrid;
		[SerializeField]
		private UIDraggablePanel _itemsPanel;
		[SerializeField]
		private OortEntityUIView _itemPrefab;

		[SerializeField] 
		private HexInfoObserverBehaviour _oldView;

		[SerializeField] 
		private UnicalUIToggleSectionBehaviour _unicalListToggle;
		private void OnEnable() {
			Instance = this;

			_observedModel = OortModel2.Instance;

			_observedModel.AddSelectedHexObserver(this);
			_observedModel.AddSelectedItemInHexObserver(this);

			OortCameraController.OnCameraStateChanged += OnCameraStateChanged;

			// The prefab serves as a hidden template for the rows.
			if (_itemPrefab != null) {
				_itemPrefab.gameObject.SetActive(false);
			}
		}

		private void OnDisable() {
			_observedModel.RemoveSelectedHexObserver(this);
			_observedModel.RemoveSelectedItemInHexObserver(this);
			_observedModel = null;

			OortCameraController.OnCameraStateChanged -= OnCameraStateChanged;

			Instance = null;
		}

		private void OnCameraStateChanged(OortCameraController.DistanceState prevState, OortEntityView selectedObj, OortCameraController.DistanceState nextState) {
			// Only real state changes react. Oort distance hides both lists; any other state shows
			// them and redraws.
			if (prevState != nextState) {
				if (nextState == OortCameraController.DistanceState.Oort) {
					if (_oldView != null) {
						_oldView.gameObject.SetActive(false);
					}

					if (_itemsGrid != null) {
						_itemsGrid.gameObject.SetActive(false);
					}
				} else {
					if (_oldView != null) {
						_oldView.gameObject.SetActive(true);
					}

					if (_itemsGrid != null) {
						_itemsGrid.gameObject.SetActive(true);
					}
					UpdateView();
				}
			}
		}

		public void UpdateView() {
			if (!AppGlobalVariables.MobileUI) {
				UpdateSelectedSectorUIDesktop();
				return;
			}

			// The mobile path runs only in the scene named "oortCloud".
			if (OortModel2.Instance == null || Scene.CurrentSceneName != "oortCloud") {
				return;
			}

			_shownInd = OortModel2.Instance.SelectedHexInd;

			var prevItemsCount = _selectedItems.Count;

			_selectedItems.Clear();

			OortEntityModel entityToShowDetails;

			// An index of -1 means no hex is selected, and the list then falls back to the
			// selected 3D object.
			if (OortModel2.Instance.SelectedHexInd != -1) {
				var hex = OortModel2.Instance.SelectedHex;

				if (hex != null) {
					foreach (var i in hex.Items) {
						_selectedItems.Add(i);
					}
				}

				entityToShowDetails = OortModel2.Instance.SelectedItemInHex;
			} else {
				entityToShowDetails = null;

				if (OortView2.Instance.SelectedObject != null && OortView2.Instance.SelectedObject.Model != null) {
					_selectedItems.Add(OortView2.Instance.SelectedObject.Model);
					entityToShowDetails = OortView2.Instance.SelectedObject.Model;
				}
			}

			_sectorIndParent.SetActive(OortModel2.Instance.SelectedHexInd != -1);
			_sectorInd.text = OortModel2.Instance.SelectedHexInd.ToString();

			AppUtils.AdjustViewsCount<OortEntityUIView>(_shownItems, _itemsGrid.gameObject, _itemPrefab, _selectedItems.Count, true, 0);

			for (var i = 0; i < _selectedItems.Count; i++) {
				_shownItems[i].Show(_selectedItems[i]);
			}

			MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsGrid);
			// The scroll position resets only when the item count changes, so reselecting with the
			// same count keeps the scroll.
			if (_itemsPanel != null && _selectedItems.Count != prevItemsCount) {
				_itemsPanel.ResetPosition();
			}


			// Outside Inspection distance, null is passed, which closes an open details popup.
			if (OortView2.Instance.DistanceState != OortCameraController.DistanceState.Inspection) {
				entityToShowDetails = null;
			}
			OortEntityUIView.ShowDetails(entityToShowDetails);
		}

		public void UpdateSelectedSectorUIDesktop()
		{
			if (OortController.Instance == null || OortController.Instance.model == null)
			{
				return;
			}

			// Computed before _shownInd is overwritten on the next line.
			var changedSector = !(_shownInd == OortModel2.Instance.SelectedHexInd);

			_shownInd = OortModel2.Instance.SelectedHexInd;

			RadarSectorInfo model;

			if (OortModel2.Instance.SelectedHexInd != -1)
			{
				var hex = BaseView2.ShownBase.Starbase.RadarContents.GetHexByInd(OortModel2.Instance.SelectedHexInd);
				if (hex != null)
				{
					model = new RadarSectorInfo((int) hex.Id, OortModel2.Instance.SelectedHexInd);

					foreach (var item in hex.Items)
						model.AddItem(SectorEntity.GetSectorEntityForOortEntityModel(item));
				}
				else
				{
					model = new RadarSectorInfo(-1, -1);
				}
			}
			else
			{
				model = new RadarSectorInfo(0, -1);

				if (OortView2.Instance.SelectedObject != null && OortView2.Instance.SelectedObject.Model != null)
				{
					model.AddItem(SectorEntity.GetSectorEntityForOortEntityModel(OortView2.Instance.SelectedObject.Model));
				}
			}

			OortController.Instance.model.selectedSector = model;

			// A new sector collapses all sections; in the same sector, the section matching the
			// selected item index is opened.
			if(changedSector)
				_unicalListToggle.CloseAllSections();
			else
				_unicalListToggle.onUnicalSectionClick(_unicalListToggle.GetSectionByInd(OortModel2.Instance.SelectedItemInHexInd));
		}
	}
}
