/*
 * Keeps one persistent GameCenterController, reached through the static Instance property. Each
 * new instance destroys the previous object, takes its place and survives scene loads. No other
 * behaviour is defined.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using LitJson;
using AstroLords.Player;
using AstroLords.UI;
using UnityEngine;
using UUID = it.gotoandplay.smartfoxserver.data.UUID;

public class GameCenterController : MonoBehaviour {
    public static GameCenterController Instance { get; private set; }

    void Awake()
    {
        if (Instance != null) {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
