/*
 * Test component that applies an iTween punch rotation every frame.
 */
using UnityEngine;

public class ITweenTest : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // A new 30° y-axis punch over 5 s is started on every frame.
        iTween.PunchRotation(this.gameObject,new Vector3(0,30,0),5);
	}
}
