/*
 * Fades the grid sphere and its labels in or out: showGridWithAnimation cancels any fade in
 * progress, then either sets the end alpha at once on an inactive object or runs Animate, which
 * steps the alpha through SetAlpha each frame over _duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// The grid sphere of the cloud map, faded in (direction 1) or out (-1) together with its
	/// labels.
	/// </summary>
	public class StarSphereUV_oort_cloud : MonoBehaviour
	{
		[SerializeField]
		private float _duration = 0.5f;

		public void showGridWithAnimation (int direction, IEnumerable<UILabel> labels)
		{
			StopAllCoroutines ();
			if (!gameObject.activeInHierarchy) {
				SetAlpha (direction > 0 ? 1f : 0f, labels);
				return;
			}
			StartCoroutine (Animate (direction, labels));
		}

		private IEnumerator Animate (int direction, IEnumerable<UILabel> labels)
		{
			float from = direction > 0 ? 0f : 1f;
			float to = 1f - from;
			float time = 0f;
			while (time < _duration) {
				SetAlpha (Mathf.Lerp (from, to, time / _duration), labels);
				time += Time.deltaTime;
				yield return null;
			}
			SetAlpha (to, labels);
		}

		private void SetAlpha (float alpha, IEnumerable<UILabel> labels)
		{
			foreach (Renderer sphereRenderer in GetComponentsInChildren<Renderer> ()) {
				// Sphere renderers are only switched on or off, never faded; only the labels take
				// the partial alpha.
				sphereRenderer.enabled = alpha > 0f;
			}
			if (labels == null) {
				return;
			}
			foreach (UILabel label in labels) {
				Color color = label.color;
				color.a = alpha;
				label.color = color;
			}
		}
	}
}
