/*
 * Level-of-detail view for an asteroid. It fills the name, owner and coordinate labels from the
 * model and shows each one only if its user setting is on. It attaches a starbase child view,
 * chosen by alien, premium and cannon count, taken from the pool or instantiated. Its scale is
 * recomputed every frame from the camera depth. Hide and every re-Show release the starbase child
 * first.
 */
using System;
using AstroLords.Domain.OortCloud;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace AstroLords.OortCloud
{
	public class OortAsteroidLodView : OortEntityLodView
	{
		[SerializeField]
		private UILabel _playerName;
		[SerializeField]
		private UILabel _asteroidName;
		[SerializeField]
		private UILabel _coo;

		[SerializeField]
		private float _screenSize = 5.0f;

		[SerializeField]
		private Transform _scaleParent;

		[SerializeField]
		private GameObject _disableParent;

		[SerializeField]
		private Transform _starbaseParent;

		private OortEntityLodView _starbaseView;

		public override void Show(OortEntityModel model, Action onPressed) {
			base.Show(model, onPressed);

			UpdateScale();

			var asteroid = model as OortAsteroidModel;
			AppUtils.Assert(asteroid != null, "OortAsteroidLodView received not OortAsteroidModel to show");

			if (_asteroidName != null) {
				_asteroidName.text = asteroid.BaseModel.name;
				_asteroidName.gameObject.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAsteroidNames));
			}
			if (_playerName != null) {
				_playerName.text = asteroid.OwnerName;
				_playerName.gameObject.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowLordsNames));
			}
			if (_coo != null) {
				_coo.text = asteroid.Coo.ToFormattedString ();
				_coo.gameObject.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowCoo));
			}

			if (_starbaseParent != null) {
				bool isAlien = model.Type == OortEntityType.ALIEN_ASTEROID;
				bool isPremium = false;
				int cannonCount = -1;

				// The previous starbase is released before a new one is made, so a repeated Show,
				// for example from UpdateSettings, leaves no orphan.
				RemoveStarbase ();
				if (asteroid.BaseModel.starBase != null) {
					cannonCount = asteroid.BaseModel.starBase.cannonCount;
					isPremium = asteroid.BaseModel.starBase.type == EntityType.StarbasePremium;
					var starbasePrefab = OortView2.Instance.GetStarbasePrefab(isAlien, isPremium, cannonCount);

					if (OortView2.Instance.UsePool) {
						_starbaseView = Pool.Instance.Pop(starbasePrefab.GetLodPrefab(0)) as OortEntityLodView;
					} else {
						_starbaseView = Instantiate(starbasePrefab.GetLodPrefab(0)) as OortEntityLodView;
					}

					// The transform is reset so the starbase sits at the parent's origin whatever
					// state it had in the pool.
					_starbaseView.transform.parent = _starbaseParent;
					_starbaseView.transform.localPosition = Vector3.zero;
					_starbaseView.transform.localRotation = Quaternion.identity;
					_starbaseView.transform.localScale = Vector3.one;

					_starbaseView.Show(model, null);
				}
			}
		}

		public override void Hide()
		{
			base.Hide();

			RemoveStarbase ();
		}

		private void RemoveStarbase() {
			if (_starbaseView != null) {
				// While the scene is changing, the view is destroyed instead of pushed back to the
				// pool.
				if (OortView2.Instance.UsePool && !Scene.IsSceneChanging) {
					Pool.Instance.Push(_starbaseView);
				} else {
					Destroy (_starbaseView.gameObject);
				}
				_starbaseView = null;
			}
		}

		private void UpdateScale() {
			if (_scaleParent != null) {
				var localPosition =
					Camera.main.transform.InverseTransformPoint (this.transform.position);

				// Scale is camera-space depth times _screenSize, with a floor of 0.05. For
				// example, a depth of 10 with 5.0 gives 50, and a depth of 0.005 gives 0.025,
				// which is raised to 0.05.
				var size = Mathf.Max(0.05f, localPosition.z * _screenSize);
				_scaleParent.localScale = Vector3.one * size;
			}
		}

		private void Update()
		{
			UpdateScale ();
		}

		public override void UpdateSettings() {
			// Settings are reapplied through a full Show with the same model and callback.
			Show(Model, _onPressed);
		}
	}
}
