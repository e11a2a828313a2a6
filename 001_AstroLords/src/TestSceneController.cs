/*
 * Scene helper whose LoadMenu passes the level name "Menu" to Loader.SetLoadLevel.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;

public class TestSceneController : MonoBehaviour
{
    void Start()
    {
        
    }
	
    public void LoadMenu()
    {
        Loader.SetLoadLevel("Menu");
    }
}
