using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Controllers;
using Assets.Scripts.AstroLords.Enums;
using Assets.Scripts.AstroLords.Models.ItemController;
using Assets.Scripts.AstroLords.Models;
using Assets.Scripts.AstroLords.Services.I2n;
using Assets.Scripts.AstroLords.Services.Resources;
using Assets.Scripts.Common;
using Assets.Scripts.Common.LocalNotifications;
using Assets.Scripts.Common.Services;
using Assets.Scripts.Common.Services.Idle;
using Assets.Scripts.Common.Services.Tutorial;
using Assets.Scripts.Menu;
using Assets.Scripts.Resources;
using Assets.Scripts.Common.Services.Hints;
using Assets.Scripts.Common.Services.Remote;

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
