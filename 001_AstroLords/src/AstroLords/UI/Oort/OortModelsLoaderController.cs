/*
 * Loads the models of objects with a look of their own (CustomSectorEntity) from the Oort
 * assets bundle, once each, into the star map container.
 */
using System.Collections.Generic;
using AstroLords.Domain.OortCloud;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	public class OortModelsLoaderController
	{
		private const string ModelsPath = "OORTassets/CustomModels/";
		private const string Bundle = "OORTassets";

		private readonly Transform _container;
		private readonly Dictionary<string, Transform> _models = new Dictionary<string, Transform> ();

		public OortModelsLoaderController (Transform container)
		{
			_container = container;
		}

		/// <summary>
		/// The loaded model of the object; null when the bundle has none of that name.
		/// </summary>
		public Transform getModelBy (CustomSectorEntity entity)
		{
			Transform model;
			if (_models.TryGetValue (entity.modelName, out model) && model != null) {
				return model;
			}
			GameObject prefab = DLC.Load (ModelsPath + entity.modelName, Bundle) as GameObject;
			if (prefab == null) {
				return null;
			}
			model = AppFactory.createGameObject (prefab.transform, _container);
			model.gameObject.SetActive (false);
			_models [entity.modelName] = model;
			return model;
		}

		public void Dealloc ()
		{
			foreach (Transform model in _models.Values) {
				if (model != null) {
					Object.Destroy (model.gameObject);
				}
			}
			_models.Clear ();
		}
	}
}
