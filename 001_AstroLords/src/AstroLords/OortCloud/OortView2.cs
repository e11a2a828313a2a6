/*
 * The Oort scene: a view for every asteroid known (own bases, diplomacy, other players' clouds
 * from OortModel2) on the cloud sphere, and one for every object the shown radar sees, laid
 * around the radar's base by hex. It keeps the selected object, whose radar is shown, and the
 * camera state.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;
using UnityEngine;

namespace AstroLords.OortCloud
{
	/// <summary>
	/// Builds and places the Oort scene's object views: UpdateAsteroidViews puts every asteroid
	/// from OortModel2 and diplomacy on the cloud sphere, and Update rebuilds the radar item views
	/// whenever the stored radar of RadarOwningBaseId is replaced. All views live in one dictionary
	/// keyed by model, so lookups go by model equality. Selecting a view records it, may switch
	/// which own base's radar is shown and asks the server for that radar, selects the matching hex
	/// and item in OortModel2, and then moves the camera. Instance is set in Awake and cleared on
	/// destroy, and other Oort classes reach the scene through it.
	/// </summary>
	public class OortView2 : MonoBehaviour
	{
		/// <summary>
		/// Each hex step moves an item half a degree from the radar's centre; for example hex X=2,
		/// Y=-1 around a base at (10, 20) lands at (11, 19.5).
		/// </summary>
		private const float RadarHexStepInDegrees = 0.5f;

		[SerializeField]
		private OortCameraController _camera;
		[SerializeField]
		private Transform _entitiesParent;
		[SerializeField]
		private OortEntityView _asteroidPrefab;
		[SerializeField]
		private OortEntityView _radarItemPrefab;
		[SerializeField]
		private List<OortEntityView> _starbasePrefabs = new List<OortEntityView> ();
		[SerializeField]
		private List<OortEntityView> _premiumStarbasePrefabs = new List<OortEntityView> ();
		[SerializeField]
		private List<OortEntityView> _alienStarbasePrefabs = new List<OortEntityView> ();
		[SerializeField]
		private float _cloudRadius = 15f;
		[SerializeField]
		private bool _usePool;

		/// <summary>
		/// Keyed by model equality; for asteroids that is owner plus base id, so any model of the
		/// same base finds the same view.
		/// </summary>
		private readonly Dictionary<OortEntityModel, OortEntityView> _views = new Dictionary<OortEntityModel, OortEntityView> ();
		/// <summary>
		/// Which views belong to the shown radar, so they can be destroyed when the radar changes;
		/// asteroid views are never listed here.
		/// </summary>
		private readonly List<OortEntityModel> _radarItems = new List<OortEntityModel> ();
		private RadarModel _shownRadar;
		/// <summary>
		/// -1 until an own asteroid other than the current one is selected; until then
		/// RadarOwningBaseId falls back to BaseView2.ShownBaseId.
		/// </summary>
		private long _radarOwningBaseId = -1;
		/// <summary>
		/// Lets CameraState still answer when no camera controller is assigned.
		/// </summary>
		private OortCameraController.DistanceState _cameraState = OortCameraController.DistanceState.Oort;

		public static OortView2 Instance { get; private set; }

		public bool UsePool {
			get {
				return _usePool;
			}
		}

		public OortEntityView SelectedObject { get; private set; }

		public OortAsteroidModel SelectedAsteroid {
			get {
				return SelectedObject == null ? null : SelectedObject.Model as OortAsteroidModel;
			}
		}

		public OortCameraController.DistanceState CameraState {
			get {
				return _camera != null ? _camera.State : _cameraState;
			}
		}

		public OortCameraController.DistanceState DistanceState {
			get {
				return CameraState;
			}
		}

		/// <summary>
		/// The base whose radar is shown: the own asteroid last selected, at first the shown base.
		/// </summary>
		public long RadarOwningBaseId {
			get {
				return _radarOwningBaseId != -1 ? _radarOwningBaseId : BaseView2.ShownBaseId;
			}
		}

		public OortEntityView ShownBaseView {
			get {
				// Null when the shown base's asteroid has no view yet.
				return GetView (PlayerModel.CurrPlayerName, RadarOwningBaseId);
			}
		}

		/// <summary>
		/// Shows the grid and the asteroids whose owners the cloud's filter lets through.
		/// </summary>
		public static void UpdateGridEnabled ()
		{
			if (OortGUIView.Instance == null || OortGUIView.Instance.gridView == null || OortModel.Instance == null) {
				return;
			}
			// The grid follows the Grid bit of the filter before Instance is checked, so it is set
			// even with no scene view.
			OortGUIView.Instance.gridView.SetActive ((OortModel.Instance.filterFlag & FilterOortBasesFlags.Grid) != 0);
			if (Instance == null) {
				return;
			}
			foreach (KeyValuePair<OortEntityModel, OortEntityView> view in Instance._views) {
				DiplomacyBaseInfo baseInfo = view.Key is OortAsteroidModel ? (view.Key as OortAsteroidModel).BaseModel : null;
				// Views whose base info is unknown, including all radar items, keep their current
				// active state.
				if (baseInfo != null) {
					view.Value.gameObject.SetActive (OortUtils.isFilterFlag (OortModel.Instance.filterFlag, baseInfo.relationship.relationship));
				}
			}
		}

		#region Views

		public OortEntityView GetView (OortEntityModel model)
		{
			OortEntityView view;
			return model != null && _views.TryGetValue (model, out view) ? view : null;
		}

		public OortEntityView GetView (string userName, long baseId)
		{
			// A throwaway model used only as a lookup key; its UNKNOWN type and empty string id do
			// not affect equality.
			return GetView (new OortAsteroidModel (OortEntityType.UNKNOWN, userName, baseId, string.Empty));
		}

		public OortEntityView GetView (DiplomacyBaseInfo baseInfo, string userName)
		{
			return baseInfo == null ? null : GetView (userName, baseInfo.id);
		}

		public OortEntityView GetStarbasePrefab (bool isAlien, bool isPremium, int cannonCount)
		{
			// Alien wins over premium; an empty chosen list falls back to the normal prefabs, and
			// null comes back only when those are empty too.
			List<OortEntityView> prefabs = isAlien ? _alienStarbasePrefabs : (isPremium ? _premiumStarbasePrefabs : _starbasePrefabs);
			if (prefabs.Count == 0) {
				prefabs = _starbasePrefabs;
			}
			if (prefabs.Count == 0) {
				return null;
			}
			// The cannon count is clamped to the list; with 3 prefabs, 5 cannons pick index 2 and
			// -1 picks index 0.
			return prefabs [Mathf.Clamp (cannonCount, 0, prefabs.Count - 1)];
		}

		/// <summary>
		/// Shows the asteroids of the other players' clouds just received.
		/// </summary>
		public void OnNubesReceived ()
		{
			UpdateAsteroidViews ();
			UpdateGridEnabled ();
		}

		private void UpdateAsteroidViews ()
		{
			if (OortModel2.Instance == null || PlayerModel.CurrPlayer == null) {
				return;
			}
			foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases) {
				// Registers each own base so it gets a view even if the server sent none; null
				// base info leaves any stored info untouched.
				OortModel2.Instance.CreateOrUpdateBase (PlayerModel.CurrPlayer.Name, baseModel.Id, string.Empty, null);
			}
			var asteroids = new List<OortEntityModel> ();
			foreach (OortAsteroidModel asteroid in OortModel2.Instance.Asteroids) {
				asteroids.Add (asteroid);
			}
			foreach (OortAsteroidModel asteroid in DiplomacyService.instance.GetDiplomacyAsteroids ()) {
				// List.Contains uses OortAsteroidModel.Equals, so a diplomacy asteroid with the
				// same owner and base id as one already listed is skipped.
				if (!asteroids.Contains (asteroid)) {
					asteroids.Add (asteroid);
				}
			}
			foreach (OortEntityModel asteroid in asteroids) {
				// Existing views are reused and shown again, so repeated calls move views rather
				// than duplicate them.
				OortEntityView view = GetOrCreateView (asteroid, _asteroidPrefab);
				if (view != null) {
					view.transform.localPosition = GeometryUtils.getSphereLocation ((asteroid as OortAsteroidModel).Coo, _cloudRadius);
				}
			}
		}

		private void UpdateRadarViews ()
		{
			// All previous radar item views are destroyed first, and a selected one is cleared by
			// RemoveView.
			foreach (OortEntityModel item in _radarItems) {
				RemoveView (item);
			}
			_radarItems.Clear ();
			if (_shownRadar == null) {
				return;
			}
			OortEntityView owner = ShownBaseView;
			// Radar items are laid out around the radar owner's asteroid, or around (0, 0) when
			// that asteroid has no view.
			IReadonlyOortLocationModel center = owner != null && owner.Model is OortAsteroidModel ? (owner.Model as OortAsteroidModel).Coo : new OortLocationModel (0f, 0f);
			foreach (RadarModel.Hex hex in _shownRadar.Hexes) {
				foreach (OortEntityModel item in hex.Items) {
					// Asteroids seen by the radar keep their cloud view and are not added to
					// _radarItems, so the next radar change does not destroy them.
					if (item is OortAsteroidModel) {
						continue;
					}
					OortEntityView view = GetOrCreateView (item, _radarItemPrefab);
					if (view == null) {
						continue;
					}
					_radarItems.Add (item);
					// An item's own location wins over its hex position.
					IReadonlyOortLocationModel location = item.Location ?? new OortLocationModel (center.Longitude + hex.X * RadarHexStepInDegrees, center.Latitude + hex.Y * RadarHexStepInDegrees);
					view.transform.localPosition = GeometryUtils.getSphereLocation (location, _cloudRadius);
				}
			}
		}

		private OortEntityView GetOrCreateView (OortEntityModel model, OortEntityView prefab)
		{
			OortEntityView view = GetView (model);
			if (view == null) {
				if (prefab == null) {
					return null;
				}
				view = Instantiate (prefab) as OortEntityView;
				view.transform.parent = _entitiesParent != null ? _entitiesParent : transform;
				view.transform.localScale = Vector3.one;
				// The view is registered before Show, so lookups by the same model find it.
				_views.Add (model, view);
			}
			// Show runs for existing views too, refreshing them with the current model.
			view.Show (model);
			return view;
		}

		private void RemoveView (OortEntityModel model)
		{
			OortEntityView view = GetView (model);
			if (view == null) {
				return;
			}
			_views.Remove (model);
			// Keeps SelectedObject from pointing at a destroyed view.
			if (SelectedObject == view) {
				SelectedObject = null;
			}
			Destroy (view.gameObject);
		}

		#endregion

		#region Selection and camera

		public void SetSelectedObject (OortEntityView view, OortCameraController.DistanceState state)
		{
			SelectedObject = view;
			OortAsteroidModel asteroid = SelectedAsteroid;
			// Selecting an own asteroid whose radar is not shown switches RadarOwningBaseId and
			// asks for its contents; Update notices the new radar once it is stored.
			if (asteroid != null && asteroid.IsOwnAsteroid && asteroid.AsteroidId != _radarOwningBaseId) {
				_radarOwningBaseId = asteroid.AsteroidId;
				OortController2.SendUpdateRadarContents (_radarOwningBaseId, null);
			}
			// Runs after the radar owner may have changed, so the hex is looked up in that base's
			// current radar.
			SelectHexOf (view == null ? null : view.Model);
			SetCameraState (state);
		}

		public void SetCameraState (OortCameraController.DistanceState state)
		{
			_cameraState = state;
			if (_camera != null) {
				// The selected view becomes the camera's target.
				_camera.SetState (state, SelectedObject);
			}
		}

		public bool SelectedRadarContains (OortEntityModel model)
		{
			RadarModel radar = GetRadar (RadarOwningBaseId);
			return radar != null && radar.Contains (model);
		}

		public void SetSelectedItemInHex (int itemInd)
		{
			if (OortModel2.Instance == null) {
				return;
			}
			OortModel2.Instance.SelectItemInHex (itemInd);
			// When the newly selected item has no view, the selection index changes in OortModel2
			// but SelectedObject and the camera stay as they were.
			OortEntityView view = GetView (OortModel2.Instance.SelectedItemInHex);
			if (view != null) {
				SelectedObject = view;
				// Reissues the current state so the camera retargets to the new view without
				// changing distance.
				SetCameraState (CameraState);
			}
		}

		public void OnNextItemInHexSelected ()
		{
			ShiftItemInHex (1);
		}

		public void OnPrevItemInHexSelected ()
		{
			ShiftItemInHex (-1);
		}

		private void ShiftItemInHex (int shift)
		{
			if (OortModel2.Instance == null || OortModel2.Instance.SelectedHex == null) {
				return;
			}
			int count = OortModel2.Instance.SelectedHex.Items.Count;
			if (count == 0) {
				return;
			}
			// Wraps in both directions: with 4 items, index 0 and shift -1 gives (-1 % 4 + 4) % 4
			// = 3, and index 3 with shift 1 gives 0.
			SetSelectedItemInHex (((OortModel2.Instance.SelectedItemInHexInd + shift) % count + count) % count);
		}

		private void SelectHexOf (OortEntityModel model)
		{
			if (OortModel2.Instance == null) {
				return;
			}
			RadarModel radar = GetRadar (RadarOwningBaseId);
			// With no radar, no model or no hex holding it, the hex selection is cleared with -1.
			RadarModel.Hex hex = radar == null || model == null ? null : radar.GetHexContainingItem (model);
			if (hex == null) {
				OortModel2.Instance.SelectHex (RadarOwningBaseId, -1);
				return;
			}
			OortModel2.Instance.SelectHex (RadarOwningBaseId, hex.Index);
			// IndexOf goes by model equality, so an equal model in the hex counts as found.
			OortModel2.Instance.SelectItemInHex (hex.Items.IndexOf (model));
		}

		public void RotateToLocation (IReadonlyOortLocationModel location)
		{
			if (_camera != null && location != null) {
				_camera.RotateTo (location.Longitude, location.Latitude);
			}
		}

		public void RotateToLocation (BaseLocationInfo location)
		{
			if (_camera != null && location != null) {
				_camera.RotateTo (location.longitude, location.latitude);
			}
		}

		/// <summary>
		/// The point of the sphere of the radius under the screen point, or the point of the
		/// sphere nearest to the line of sight when it misses the sphere.
		/// </summary>
		public Vector3 GetOortLocationByScreenCoo (Vector3 screenPosition, float radius)
		{
			Camera cam = _camera != null ? _camera.GetComponent<Camera> () : Camera.main;
			if (cam == null) {
				return Vector3.zero;
			}
			Ray ray = cam.ScreenPointToRay (screenPosition);
			// Solves |origin + t·direction|² = radius² with a unit direction: t² + 2bt + c = 0, so
			// t = -b ± √(b² - c).
			float b = Vector3.Dot (ray.origin, ray.direction);
			float c = ray.origin.sqrMagnitude - radius * radius;
			float discriminant = b * b - c;
			if (discriminant < 0f) {
				// On a miss, origin - direction·b is the point of the line nearest the centre,
				// pushed out onto the sphere.
				return (ray.origin - ray.direction * b).normalized * radius;
			}
			// The smaller root, the first crossing along the ray.
			return ray.origin + ray.direction * (-b - Mathf.Sqrt (discriminant));
		}

		#endregion

		private static RadarModel GetRadar (long baseId)
		{
			if (PlayerModel.CurrPlayer == null) {
				return null;
			}
			IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel (baseId);
			// Null with no current player, no such base or no starbase.
			return baseModel == null || baseModel.Starbase == null ? null : baseModel.Starbase.RadarContents;
		}

		private void Awake ()
		{
			Instance = this;
		}

		private void Start ()
		{
			UpdateAsteroidViews ();
			// Only asks; the stored answer is picked up by Update.
			OortController2.SendUpdateRadarContents (RadarOwningBaseId, null);
			UpdateGridEnabled ();
		}

		private void Update ()
		{
			RadarModel radar = GetRadar (RadarOwningBaseId);
			// A reference comparison: each new RadarModel, as OortController2 stores on every
			// answer, rebuilds all radar item views, while the same object rebuilds nothing.
			if (radar != _shownRadar) {
				_shownRadar = radar;
				UpdateRadarViews ();
			}
		}

		private void OnDestroy ()
		{
			// Clears Instance only if no other scene view has replaced it.
			if (Instance == this) {
				Instance = null;
			}
		}
	}
}
