/*
 * At quality level 0 only, turns off every listed image effect found on this camera and stops
 * depth texture rendering.
 */
using UnityEngine;

public class CameraEffectsOptimization : MonoBehaviour
{
	void Awake()
	{
		if(QualitySettings.GetQualityLevel() != 0)
			return;
		
		MonoBehaviour m;
		m = GetComponent<BloomAndLensFlares>();
		if(m != null)
		{
			m.enabled = false;
		}
		
		m = GetComponent<SunShafts>();
		if(m != null)
		{
			m.enabled = false;
		}
		
		m = GetComponent<ContrastEnhance>();
		if(m != null)
		{
			m.enabled = false;
		}
		
		m = GetComponent<MotionBlur>();
		if(m != null)
		{
			m.enabled = false;
		}
		
		m = GetComponent<DepthOfField34>();
		if(m != null)
		{
			m.enabled = false;
		}
		
		m = GetComponent<GlowEffect>();
		if(m != null)
		{
			m.enabled = false;
		}
		
		camera.depthTextureMode = DepthTextureMode.None;
	}
}
