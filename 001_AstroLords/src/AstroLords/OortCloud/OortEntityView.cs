/*
 * An object of the Oort scene: it shows its model with one of its levels of detail (Lods,
 * from the most detailed), created from the lod prefabs as needed. A pressed lod selects the
 * object in OortView2. An external view (a copy shown in a popup) keeps the lod it is given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.OortCloud
{
	public class OortEntityView : MonoBehaviour
	{
		[SerializeField]
		private List<OortEntityLodView> _lods = new List<OortEntityLodView> ();

		private OortEntityLodView _shownLod;
		private int _shownLodInd = -1;
		private bool _isExternalView;

		public OortEntityModel Model { get; private set; }

		public List<OortEntityLodView> Lods {
			get {
				return _lods;
			}
		}

		public OortEntityLodView GetLodPrefab (int ind)
		{
			return ind >= 0 && ind < _lods.Count ? _lods [ind] : null;
		}

		public void Show (OortEntityModel model)
		{
			Model = model;
			int lod = _shownLodInd == -1 ? _lods.Count - 1 : _shownLodInd;
			_shownLodInd = -1;
			UpdateShownLod (lod);
		}

		public void MarkAsExternalView ()
		{
			_isExternalView = true;
		}

		public void UpdateShownLod (int ind)
		{
			if (ind == _shownLodInd && _shownLod != null) {
				return;
			}
			RemoveShownLod ();
			OortEntityLodView prefab = GetLodPrefab (ind);
			if (prefab == null) {
				return;
			}
			_shownLodInd = ind;
			bool usePool = !_isExternalView && OortView2.Instance != null && OortView2.Instance.UsePool;
			_shownLod = usePool ? Pool.Instance.Pop (prefab) as OortEntityLodView : Instantiate (prefab) as OortEntityLodView;
			_shownLod.transform.parent = transform;
			_shownLod.transform.localPosition = Vector3.zero;
			_shownLod.transform.localRotation = Quaternion.identity;
			_shownLod.transform.localScale = Vector3.one;
			_shownLod.Show (Model, OnPressed);
		}

		private void RemoveShownLod ()
		{
			if (_shownLod == null) {
				return;
			}
			_shownLod.Hide ();
			if (!_isExternalView && OortView2.Instance != null && OortView2.Instance.UsePool && !Scene.IsSceneChanging) {
				Pool.Instance.Push (_shownLod);
			} else {
				Destroy (_shownLod.gameObject);
			}
			_shownLod = null;
		}

		private void OnPressed ()
		{
			if (_isExternalView || OortView2.Instance == null) {
				return;
			}
			OortView2.Instance.SetSelectedObject (this, OortCameraController.DistanceState.Inspection);
		}

		private void OnDestroy ()
		{
			RemoveShownLod ();
		}
	}
}
