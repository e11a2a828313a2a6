/*
 * Each frame the attached light's color is blended between its starting color and a target color,
 * using a factor that repeats every cycle.
 */
using UnityEngine;

public class BlinkHalo : MonoBehaviour
{
	[SerializeField]
	private Color _targetColor = Color.white;
	
	[SerializeField]
	private float _cycleTime = 1f;
	
	private Color _originalColor;
	private Light _light;
	
	private void Start ()
	{
		_light = light;
		_originalColor = _light.color;

		_cycleTime = Mathf.Abs (_cycleTime);
		if (_cycleTime <= 0f)
		{
			_cycleTime = 1f;
		}
	}
	
	private void LateUpdate ()
	{
		float lt = Time.time / _cycleTime;
		// With a 2-second cycle the factor falls from 1 to 0 by mid-cycle, then rises back to 1.
		// Lerp clamps any value above 1.
		lt = Mathf.Abs ((lt - Mathf.Floor (lt)) * _cycleTime - 1f);
		_light.color = Color.Lerp (_originalColor, _targetColor, lt);
	}
}
