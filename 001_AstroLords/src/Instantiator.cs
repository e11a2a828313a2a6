/*
 * Creates a child instance of a prefab each time the object is enabled, and removes it on disable.
 * The instance is hidden at once but destroyed only on the next frame.
 */
using UnityEngine;

public class Instantiator : MonoBehaviour
{
	[SerializeField]
	public GameObject _prefab;

	GameObject _instance;
	
	public virtual void OnEnable()
	{
		_instance = NGUITools.AddChild(gameObject, _prefab);
	}
	
	void OnDisable()
	{
		if(_instance == null)
			return;
		_instance.SetActive(false);
		// The closure captures this local, so the deferred destroy hits this instance even if a
		// later OnEnable replaces _instance.
		GameObject instanceToDestroy = _instance;
		MonoBehaviourInstance.ExecuteAtNextFrame(() =>
		{
			Destroy(instanceToDestroy);
		});
	}
}
