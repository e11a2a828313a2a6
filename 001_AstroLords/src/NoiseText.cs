/*
 * On enable, builds a new GameObject holding a component of this object's UILabel runtime type and
 * copies that label's public fields into it; on disable, destroys the clone. ShakeCoroutine moves
 * a given transform to this object's position plus (xOffset, yOffset) and waits duration. It then
 * moves to (-xOffset, yOffset) and waits duration plus delay, forever.
 */
using UnityEngine;
using System.Collections;


public class NoiseText : MonoBehaviour
{
	
	public float xOffset;
	public float yOffset;
	
	public float delay;
	public float duration;
	
	
	private Transform transformClone;
	
	private bool first = true;
	
	void OnEnable()
	{
		var clone = new GameObject();
		transformClone = clone.transform;
		var label = clone.AddComponent(GetComponent<UILabel>().GetType());
		var type1 = GetComponent<UILabel>().GetType();
		// GetFields() with no flags returns only public fields, so properties and private fields
		// are not copied.
		var fi = type1.GetFields();
		foreach (var info in fi)
		{
			info.SetValue(label,info.GetValue(GetComponent<UILabel>()));
		}
	}
	
	void OnDisable()
	{
		if (transformClone != null)
			Destroy(transformClone.gameObject);
	}
	
	
	IEnumerator ShakeCoroutine (Transform t)
	{
		while(true)
		{
			t.position = transform.position + new Vector3( xOffset,  yOffset, 0);
			yield return new WaitForSeconds(duration);
			t.position = transform.position + new Vector3(-xOffset, yOffset, 0);
			yield return new WaitForSeconds(duration);
			yield return new WaitForSeconds(delay);
		}
		
	}
	
	
}
