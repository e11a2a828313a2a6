/*
 * Starts the "Test" level through Loader when OnLoadGame is called.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {
	
	public void OnLoadGame () {
		Loader.SetLoadLevelNoLoader( "Test" );
	}
}
