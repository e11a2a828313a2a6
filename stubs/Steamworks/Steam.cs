// Stands in for Steamworks.NET (the Steam client API): Steam is not running, so the API is never initialised.
using System;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// Only Init writes this flag, and it writes false, so every wrapper below that calls
        /// InteropHelp.TestIfAvailableClient throws InvalidOperationException, as Steamworks.NET
        /// does before a successful SteamAPI.Init.
        /// </summary>
        internal static bool initialized;

        // No Steam client runs beside this program, so initialisation fails.
        public static bool Init()
        {
            initialized = false;
            return false;
        }

        /// <summary>
        /// This always returns false, unlike Steamworks.NET, which reports whether a Steam client
        /// is running.
        /// </summary>
        public static bool IsSteamRunning()
        {
            return false;
        }
    }

    public static class InteropHelp
    {
        public static void TestIfAvailableClient()
        {
            if (!SteamAPI.initialized)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }
    }

    public static class SteamUser
    {
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            InteropHelp.TestIfAvailableClient();
            pcbTicket = 0;
            return HAuthTicket.Invalid;
        }

        public static CSteamID GetSteamID()
        {
            InteropHelp.TestIfAvailableClient();
            return new CSteamID(0);
        }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName)
        {
            InteropHelp.TestIfAvailableClient();
            return false;
        }

        public static bool StoreStats()
        {
            InteropHelp.TestIfAvailableClient();
            return false;
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            InteropHelp.TestIfAvailableClient();
            return SteamAPICall_t.Invalid;
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            InteropHelp.TestIfAvailableClient();
            return SteamAPICall_t.Invalid;
        }
    }

    public static class SteamApps
    {
        public static int GetDLCCount()
        {
            InteropHelp.TestIfAvailableClient();
            return 0;
        }

        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            InteropHelp.TestIfAvailableClient();
            pAppID = new AppId_t(0);
            pbAvailable = false;
            pchName = string.Empty;
            return false;
        }

        public static bool BIsDlcInstalled(AppId_t appID)
        {
            InteropHelp.TestIfAvailableClient();
            return false;
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            InteropHelp.TestIfAvailableClient();
        }
    }
}
