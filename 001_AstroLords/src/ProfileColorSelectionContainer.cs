/*
 * Unity component with empty Start and Update methods and no behaviour of its own.
 */
using UnityEngine;

public class ProfileColorSelectionContainer : MonoBehaviour
{
	void Start () {
	
	}
	
	void Update () {
	
	}
}
