/*
 * Pooled effect that plays all child particle systems on activation and sends itself back to Pool
 * after _timeToLive seconds.
 */
using System.Collections;
using UnityEngine;

public class PoolItemEffect : PoolItemByName
{
	[SerializeField] protected float _timeToLive = 5.0f;
	
	ParticleSystem[] _effects;

	void Awake()
	{
		_effects = transform.GetComponentsInChildren<ParticleSystem>();
	}
	
	public override void Activate()
	{	
		base.Activate();

		// Base.Activate must run first, since Unity cannot start a coroutine on an inactive
		// object. Deactivating the object stops the timer.
		StartCoroutine(PushToPoolAfterDelay(_timeToLive));

		foreach(ParticleSystem particles in _effects)
		{
			particles.Play();	
		}
	}
	
	IEnumerator PushToPoolAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		Pool.Instance.Push(this);
	}
}
