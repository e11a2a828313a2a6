/*
 * The radar part of the Oort cloud screen: the radar of the selected own base (asked from the
 * server when the base is selected and kept in step with later answers), the choice of a
 * sector, and zooming into it.
 */
using System;
using AstroLords.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;

namespace AstroLords.UI.Oort
{
	public class RadarController : BaseInternalController<OortController>
	{
		public static event Action<RadarSectorInfo> OnRadarHexClick;

		private long _baseId = -1;
		private RadarModel _shownRadar;

		// No push carries a radar: the shown one follows its base's contents each frame (Update).
		public void registerNotifications ()
		{
		}

		public void unRegisterNotifications ()
		{
		}

		public void OnBaseSelected (DiplomacyBaseInfo baseInfo)
		{
			_baseId = baseInfo != null && baseInfo.IsOwn ? baseInfo.id : -1;
			UpdateRadar ();
			if (_baseId != -1) {
				OortController2.SendUpdateRadarContents (_baseId, null);
			}
		}

		public void updateBases ()
		{
			UpdateRadar ();
		}

		/// <summary>
		/// Selects the sector that the screen was opened for, once its radar is there.
		/// </summary>
		public void tryToSelectStartSector ()
		{
			StartSelectedBaseInfo start = controller.model.startSelectedBaseInfo;
			RadarInfo radar = controller.model.currentRadar;
			if (start == null || !start.isNeedToSelectSector || radar == null) {
				return;
			}
			RadarSectorInfo sector = radar.getSectorById (start.sectorId);
			if (sector == null) {
				return;
			}
			start.isNeedToSelectSector = false;
			SelectSector (sector);
		}

		public void onRadarSectorClick (RadarSectorInfo sector)
		{
			SelectSector (sector);
			if (OnRadarHexClick != null) {
				OnRadarHexClick (sector);
			}
		}

		public void onZoomInClick (RadarSectorInfo sector)
		{
			if (sector == null) {
				return;
			}
			SelectSector (sector);
			if (OortView2.Instance == null || OortModel2.Instance == null) {
				return;
			}
			OortEntityView view = OortView2.Instance.GetView (OortModel2.Instance.SelectedItemInHex);
			if (view != null) {
				OortView2.Instance.SetSelectedObject (view, OortCameraController.DistanceState.Inspection);
			} else {
				OortView2.Instance.SetCameraState (OortCameraController.DistanceState.Radar);
			}
		}

		private void SelectSector (RadarSectorInfo sector)
		{
			RadarInfo radar = controller.model.currentRadar;
			if (radar == null) {
				return;
			}
			radar.selectSector (sector);
			controller.model.selectedSector = sector;
			controller.model.currentRadar = radar;
			if (OortModel2.Instance != null) {
				OortModel2.Instance.SelectHex (radar.baseId, sector == null ? -1 : sector.index);
			}
		}

		private RadarModel CurrentRadarContents {
			get {
				if (_baseId == -1 || PlayerModel.CurrPlayer == null) {
					return null;
				}
				IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel (_baseId);
				return baseModel == null || baseModel.Starbase == null ? null : baseModel.Starbase.RadarContents;
			}
		}

		/// <summary>
		/// Shows the radar as its contents are now, keeping the selected sector.
		/// </summary>
		private void UpdateRadar ()
		{
			if (controller == null || controller.model == null) {
				return;
			}
			_shownRadar = CurrentRadarContents;
			RadarSectorInfo selected = controller.model.selectedSector;
			RadarInfo radar = _shownRadar == null ? null : new RadarInfo (_shownRadar);
			if (radar != null && selected != null) {
				radar.selectSector (radar.getSectorById (selected.id));
			}
			controller.model.currentRadar = radar;
			controller.model.selectedSector = radar == null ? null : radar.selectedSector;
			tryToSelectStartSector ();
		}

		protected override void Update ()
		{
			base.Update ();
			if (CurrentRadarContents != _shownRadar) {
				UpdateRadar ();
			}
		}
	}
}
