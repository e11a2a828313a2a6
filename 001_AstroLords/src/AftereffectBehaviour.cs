/*
 * Switches the particle system and line renderer on the same object on or off when an effect
 * starts or ends. The two flags choose whether they keep running after deactivation, fade out, or
 * vanish at once.
 */
using UnityEngine;

public class AftereffectBehaviour : MonoBehaviour
{
	[SerializeField] bool _playsOnAftereffect;
	[SerializeField] bool _hidesOnAftereffect;

	private ParticleSystem _particles;
	private LineRenderer _lineRenderer;

	private void Awake ()
	{
		_particles = GetComponent<ParticleSystem>();
		_lineRenderer = GetComponent<LineRenderer>();
	}
	
	public void OnActivated()
	{
		if(_particles != null)
		{
			_particles.Clear();
			_particles.enableEmission = true;
			_particles.Play();
		}
		
		if(_lineRenderer != null)
		{
			_lineRenderer.enabled = true;
		}
	}

	public void OnDeactivated()
	{
		if(!_playsOnAftereffect)
		{		
			if(_particles != null)
			{
				// Turning off emission without Clear lets particles already emitted finish their
				// lifetime.
				_particles.enableEmission = false;
			}
			
			if(_lineRenderer != null)
			{
				_lineRenderer.enabled = false;
			}
		}
		
		// Hiding overrides _playsOnAftereffect and also removes live particles immediately.
		if(_hidesOnAftereffect)
		{
			if(_particles != null)
			{
				_particles.enableEmission = false;
				_particles.Clear();
			}
			
			if(_lineRenderer != null)
			{
				_lineRenderer.enabled = false;
			}
		}
	}
}
