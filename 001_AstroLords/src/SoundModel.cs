/*
 * The sound settings in use and the sound controller's state: music and effect volumes (observers
 * are told when either changes), the music packs per environment from the sound config, and the
 * effect objects still playing.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

public class SoundModel : Observable
{
    /// <summary>
    /// Each name is the asset name of the effect under "Sound/".
    /// </summary>
    public enum SoundTypes
    {
        building_start,
        building_finish,
        building_destroy,
        conveyer_start,
        conveyer_finish,
        science_start,
        science_finish,
        createMission,
        mission_attack_timer,
        incomingAtack,
        new_mail,
        message_council,
        message_new_quest,
        popup_levelup,
        popup_take_award,
        popup_battle_win,
        popup_battle_fail,
        ship_move,
        ship_hit,
        ship_hit_shield,
        ship_shield_respawn,
        ship_respawn,
        ship_explosion,
        ship_take_bonus,
        dron_explosion,
        shot_rocket,
        shot_worm,
        shot_momental_lazer,
        shot_black_hole,
        black_hole_open,
        construction_open,
        starbase_portal,
        DailyCollect,
        DailyRotateRun,
        DailyFinishRotateOneRes,
        DailyMultiplyButtonPressing,
        DailyMultiplyRun,
        DailyMultiplySuccess,
        DailyMultiplyFail,
        DailyMultiplyOneResSuccess,
        DailyMultiplyOneResFail
    }

    /// <summary>
    /// The music of one environment (a scene name such as "base" or "battle"): the names of its
    /// tracks and the address of the bundle that holds them.
    /// </summary>
    public class MusicPackInfo
    {
        public readonly string SceneName;
        public readonly List<string> AudioClipNames;
        public readonly string BundleUrl;

        public MusicPackInfo(string sceneName, List<string> audioClipNames, string bundleUrl)
        {
            SceneName = sceneName;
            AudioClipNames = audioClipNames;
            BundleUrl = bundleUrl;
        }
    }

    private static SoundModel _instance;

    private float _soundVolume;
    private float _musicVolume;

    private SoundModel()
    {
        MusicPacksDic = new Dictionary<string, MusicPackInfo>();
        ActiveAudioSources = new List<GameObject>();
    }

    public static void InitInstance()
    {
        if (_instance == null)
        {
            _instance = new SoundModel();
        }
    }

    public static SoundModel Instance
    {
        get
        {
            InitInstance();
            return _instance;
        }
    }

    public float SoundVolume
    {
        get { return _soundVolume; }
        set
        {
            value = Mathf.Clamp01(value);
            if (_soundVolume == value)
            {
                return;
            }
            _soundVolume = value;
            NotifyObservers();
        }
    }

    public float MusicVolume
    {
        get { return _musicVolume; }
        set
        {
            value = Mathf.Clamp01(value);
            if (_musicVolume == value)
            {
                return;
            }
            _musicVolume = value;
            NotifyObservers();
        }
    }

    public Dictionary<string, MusicPackInfo> MusicPacksDic { get; set; }

    /// <summary>
    /// The objects of the effects started and not yet cleaned up.
    /// </summary>
    public List<GameObject> ActiveAudioSources { get; private set; }
}
