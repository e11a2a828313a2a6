/*
 * Gives a shell a limited lifetime with a chance to explode once. The object is destroyed 5.5
 * seconds after Start. Each frame has a 1-in-6 chance to schedule IsBoom 4.5 to 5.5 seconds later.
 * IsBoom takes an explosion from the pool at most once.
 */
using UnityEngine;

public class ShellDestroy : MonoBehaviour
{
	float ownTime;
	
	float timeToDestroy = 5f;

	[SerializeField]
	private Transform Explosion;
	
	int maxRange = 6;
	
	bool cantBoom;
	
	void Start ()
	{
		// 5 plus a tenth of 5, so 5.5 seconds.
		Invoke ("DestroyNow",timeToDestroy+(timeToDestroy/10));
	}
	
	void Update ()
	{
		float tmpTimeOut = Random.Range(timeToDestroy-timeToDestroy/10,timeToDestroy+timeToDestroy/10);
		// The integer Range excludes its maximum, giving 0 to 5, and only 2 schedules an
		// explosion.
		int tmpRangeDestroy = Random.Range(0,maxRange);
		if(tmpRangeDestroy==2)
		{
			Invoke ("IsBoom", tmpTimeOut);
		}
	}
	
	void DestroyNow()
	{
		Object.Destroy(this.gameObject);
	}
	
	void  IsBoom()
	{
		TimeoutPoolItemDestructor tmpExplosion = null;
		if(!cantBoom)
		{
			tmpExplosion = (TimeoutPoolItemDestructor)Pool.Instance.Pop(Explosion.GetComponent<TimeoutPoolItemDestructor>());
		}
		if(null != tmpExplosion)
		{
			tmpExplosion.transform.parent = this.transform.parent;
		}
		// Set after the first call, so later scheduled calls spawn nothing.
		cantBoom=true;
	}
}
