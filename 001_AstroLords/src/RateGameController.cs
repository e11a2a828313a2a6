/*
 * Asks the player on Android to review the game and, when the store is about to open, reports the
 * saved quest as complete. GoToAppStore stores the quest id and subscribes OnOpenMarket before
 * showing the prompt. OnOpenMarket then unsubscribes itself and sends the completion.
 */
using System;
using AstroLords.Quests;
using UnityEngine;

public class RateGameController {

    const string iTunesAppId = "YOUR_ITUNES_APP_ID";
    const string iOS7AppStoreURLFormat = "itms-apps://itunes.apple.com/app/id{0}";
    const string iOSAppStoreURLFormat = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={0}";

    static RateGameController _instance = null;
    
    /// <summary>
    /// Created lazily and kept for the life of the process; the private constructor allows no other
    /// instance.
    /// </summary>
    public static RateGameController Instance
    {
        get {
            if(_instance == null){
                _instance = new RateGameController();
            }
            return _instance;
        }
    }
    
    private RateGameController(){}

    static float iOSVersion {
        get {
            float iOSVersion = -1f;
            string ver = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
            float.TryParse(ver.Substring(0, 1), out iOSVersion);
            return iOSVersion;
        }
    }

    private long _savedId = 0;

    public void GoToAppStore(long savedId)
    {       
        // Only the latest id is kept, and OnOpenMarket reports that one.
        _savedId = savedId;
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= OnOpenMarket;
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent += OnOpenMarket;
        EtceteraAndroid.askForReviewNow(AstroLordsLocalization.getValue("MISSIONS_RATE_GAME_TITLE"), "It will really make me happy if you do...", false);
    }

    void OnOpenMarket()
    {
        Debug.Log("OPEN MARKET " + _savedId);
        // Unsubscribing here means that a single opened market completes the quest only once.
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= OnOpenMarket;
        Debug.Log("OPEN MARKET2 " + QuestsController.Instance);
        QuestsController.Instance.SendCompleteNow(_savedId, true);
    }
}
