// Stands in for Steamworks.NET's handle types, enums and callback structs used by the game.
namespace Steamworks
{
    /// <summary>
    /// Steamworks.NET's EResult has many more members; this stub keeps only k_EResultOK, with the
    /// same value, and the two enums below also keep one member each.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
    }

    public enum EAuthSessionResponse
    {
        k_EAuthSessionResponseOK = 0,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodForceUpdate = 2,
    }

    /// <summary>
    /// Unlike Steamworks.NET's CSteamID, this struct defines no == or != operators and no
    /// IEquatable, so == between two IDs does not compile; the handle structs below lack those
    /// operators as well.
    /// </summary>
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    public struct HAuthTicket
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);

        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }

        public override string ToString()
        {
            return m_HAuthTicket.ToString();
        }
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public override string ToString()
        {
            return m_SteamAPICall.ToString();
        }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public override string ToString()
        {
            return m_SteamLeaderboard.ToString();
        }
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
    }

    public struct SteamServersConnected_t
    {
        public const int k_iCallback = 101;
    }

    public struct SteamServerConnectFailure_t
    {
        public const int k_iCallback = 102;
        public EResult m_eResult;
    }

    public struct GetAuthSessionTicketResponse_t
    {
        public const int k_iCallback = 163;
        public HAuthTicket m_hAuthTicket;
        public EResult m_eResult;
    }

    public struct ValidateAuthTicketResponse_t
    {
        public const int k_iCallback = 143;
        public CSteamID m_SteamID;
        public EAuthSessionResponse m_eAuthSessionResponse;
        public CSteamID m_OwnerSteamID;
    }

    public struct StoreAuthURLResponse_t
    {
        public const int k_iCallback = 165;
        public string m_szURL;
    }

    public struct GameOverlayActivated_t
    {
        public const int k_iCallback = 331;
        public byte m_bActive;
    }

    public struct UserStatsReceived_t
    {
        public const int k_iCallback = 1101;
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserAchievementStored_t
    {
        public const int k_iCallback = 1103;
        public ulong m_nGameID;
        public bool m_bGroupAchievement;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct LeaderboardFindResult_t
    {
        public const int k_iCallback = 1104;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public const int k_iCallback = 1106;
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
        public int m_nGlobalRankNew;
        public int m_nGlobalRankPrevious;
    }
}
