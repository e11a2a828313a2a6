/*
 * Orbits this object around the target's position about the world up axis, at _speed degrees per
 * second.
 */
using UnityEngine;

public class SpaceStation : MonoBehaviour
{
    [SerializeField]
    private Transform _target;

    [SerializeField]
    private float _speed;


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    transform.RotateAround(_target.position, Vector3.up, _speed*Time.deltaTime);
	}
}
