/*
 * Attaches a component whose Start and Update hooks have empty bodies.
 */
using UnityEngine;
using AstroLords.Domain;

public class GeneralImproveSlot : MonoBehaviour {
	void Start () 
  {
	  
	}
	
	void Update () 
  {
	}
}
