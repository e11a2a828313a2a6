using UnityEngine;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// Keeps a star map object at the height above its parent that it had when it woke up.
	/// </summary>
	public class AwakeHeight : MonoBehaviour
	{
		private float _height;

		private void Awake ()
		{
			_height = transform.localPosition.y;
		}

		private void LateUpdate ()
		{
			Vector3 position = transform.localPosition;
			if (position.y != _height) {
				transform.localPosition = new Vector3 (position.x, _height, position.z);
			}
		}
	}
}
