using System;

namespace AstroLords.OortCloud
{
	/// <summary>
	/// One level of detail of an object's look in the Oort scene; pooled by prefab name.
	/// </summary>
	public class OortEntityLodView : PoolItemByName
	{
		protected Action _onPressed;

		public OortEntityModel Model { get; private set; }

		public virtual void Show (OortEntityModel model, Action onPressed)
		{
			Model = model;
			_onPressed = onPressed;
			gameObject.SetActive (true);
		}

		public virtual void Hide ()
		{
			gameObject.SetActive (false);
		}

		/// <summary>
		/// Shows the model again after the display settings (names, coordinates) have changed.
		/// </summary>
		public virtual void UpdateSettings ()
		{
			Show (Model, _onPressed);
		}

		private void OnClick ()
		{
			if (_onPressed != null) {
				_onPressed ();
			}
		}
	}
}
