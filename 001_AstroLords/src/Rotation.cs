using UnityEngine;

public class Rotation : MonoBehaviour 
{
	public Vector3 rotVect = new Vector3(0f, 1f, 0f);
	public bool IsLocal = true;
	public float speed = -3f;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Rotate(rotVect, speed * Time.deltaTime, IsLocal ? Space.Self : Space.World);
	}
}
