/*
 * Has no behaviour: both Start and Update have empty bodies.
 */
using UnityEngine;

public class MainBuildingProductionTab : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
