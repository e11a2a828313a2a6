/*
 * A persistent single-instance holder: the newest object replaces the previous one on Awake. Start
 * and Login have empty bodies, so calling Login has no effect.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using GooglePlayGames;
using AstroLords.Player;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPGSController : MonoBehaviour {
    
    public static GPGSController Instance { get; private set; }

    void Awake()
    {
        if (Instance != null) {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    
    void Start () {
    }
    
    public void Login() 
    {
     }
}
