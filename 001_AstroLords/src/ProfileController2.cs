/*
 * Holds static profile state: a per-player cache of ProfileData filled by server responses, the
 * current player's PersonalData, and a buffable replay limit. Init must run before the cache or
 * ReplayLimit are used, because it creates the dictionary and the buffable; OnLogout destroys the
 * buffable. OpenRepaysWhenPossible only arms a request, and Update, called every frame, opens the
 * replays profile once popups are ready, no battle or replay command is active, no scene is
 * loading and the delay has run out.
 */
using System.Collections.Generic;
using AstroLords;
using AstroLords.Commands;
using AstroLords.Commands.Profile;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Services;

public class ProfileController2
{
    private const string REPLAYS_BUFFABLE_CONFIG_PATH = "/USER/BATTLE_REPEAT/LIMIT/";

    private const float DelayBeforeShowReplays = 1f;
    static string _replaysOwnerName;
    /// <summary>
    /// Seconds left before the armed replays profile opens; it counts down only on frames that pass
    /// every guard in Update.
    /// </summary>
    static float _remainingDelay;

    static PersonalData _ownPersonalData;
    static Dictionary<string, ProfileData> _profileDatas;

    public static void OpenRepaysWhenPossible(string playerName)
    {
        _replaysOwnerName = playerName;
        _remainingDelay = DelayBeforeShowReplays;
    }

    public static void Update()
    {
        if (string.IsNullOrEmpty(_replaysOwnerName))
            return;

        if (PopUpController.Instance == null || !PopUpController.Instance.PopupsInitedNotBetweenScene)
            return;

        if (BattleClient.BattleEntered || Battle.BattleRepeatController.Instance.GetBattleReplayCommandSent)
            return;

        if (!string.IsNullOrEmpty(LoadingSceneController.Instance.LoadingSceneName))
            return;

        // Frames blocked by a guard do not use up the delay, so a 1 second delay needs about 60
        // unblocked frames at 60 frames per second.
        _remainingDelay -= UnityEngine.Time.deltaTime;
        if (_remainingDelay > 0.0f)
            return;

        ProfileController.Show(_replaysOwnerName, true);
        // Clearing the name disarms the request, so the profile opens once per
        // OpenRepaysWhenPossible call.
        _replaysOwnerName = null;
    }

    public static void Init()
    {
        var initialLimit = ConfigBattleRepeat.Instance.InitialLimit;
        
        // A repeated Init destroys the previous buffable before replacing it.
        if (ReplayLimitBuffable != null)
        {
            ReplayLimitBuffable.Destroy();
        }
        
        ReplayLimitBuffable= new AstroLords.Buffs.BuffableInt(initialLimit, REPLAYS_BUFFABLE_CONFIG_PATH,
                                                               PlayerModel.CurrPlayer.Id, new AstroLords.Buffs.PredicatesCollection());
        _ownPersonalData = null;
        // Cached profiles from a previous session are dropped here.
        _profileDatas = new Dictionary<string, ProfileData>();
    }

    public static AstroLords.Buffs.BuffableInt ReplayLimitBuffable { get; private set; }

    public static int ReplayLimit { get { return ReplayLimitBuffable.Value; } }
    
    public static void OnLogout()
    {
        if (ReplayLimitBuffable != null)
        {
            ReplayLimitBuffable.Destroy();
            ReplayLimitBuffable = null;
        }
    }
    
    public static PersonalData GetPersonalData(string name)
    {
        // The current player gets the cached own data, which is null until
        // OnGetPersonalDataResponse runs. Any other name gets a new PersonalData holding only that
        // name.
        return name == PlayerModel.CurrPlayerName
                   ? _ownPersonalData
                   : new PersonalData { name = name };
    }

    public static ProfileData GetProfileData(string name)
    {
        // The null check comes first because a Dictionary lookup with a null key throws; unknown
        // names also yield null.
        if (name == null || !_profileDatas.ContainsKey(name))
            return null;

        return _profileDatas[name];
    }

    public static AsyncToken SendGetPersonalData()
    {
        return AppService.ProfileService.GetPersonalDataCommand()
                         .AddResponder(new Responder<ProfileGetPersonalDataCommandResponse>(OnGetPersonalDataResponse, OnFail));
    }

    /// <summary>
    /// Failures are ignored, so the cache keeps whatever it held before.
    /// </summary>
    private static void OnFail(ServiceException exception)
    {
    }

    public static void OnGetPersonalDataResponse(ProfileGetPersonalDataCommandResponse response)
    {
        _ownPersonalData = response.personalData;
    }

    public static AsyncToken SendGetProfileData()
    {
        return AppService.ProfileService.GetProfileDataCommand()
                         .AddResponder(new Responder<ProfileGetProfileDataCommandResponse>(OnGetProfileDataResponse, OnFail));
    }

    static void OnGetProfileDataResponse(ProfileGetProfileDataCommandResponse response)
    {
        // Entries are keyed by player name, so a later response for the same player replaces the
        // earlier one.
        _profileDatas[response.profileData.PlayerName] = response.profileData;
    }

    public static AsyncToken GetOtherProfile(string name)
    {
        return AppService.ProfileService.GetOtherProfile(name)
                         .AddResponder(new Responder<GetOtherProfileCommandResponse>(OnGetOtherProfileResponse, OnFail));
    }
    
    static void OnGetOtherProfileResponse(GetOtherProfileCommandResponse response)
    {
        if (response == null || response.profileData == null) return;

        // An unknown player is registered with PlayerModel before the profile is cached.
        if (PlayerModel.GetPlayer(response.profileData.PlayerName) == null)
            PlayerModel.AddPlayer(response.profileData.PlayerName, false, false);

        _profileDatas[response.profileData.PlayerName] = response.profileData;
    }
}
