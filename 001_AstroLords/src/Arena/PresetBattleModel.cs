/*
 * A battle lobby the player can see, join or has joined: a single search, a team, or an open
 * battle. From the server: {"battleId" | "battleTeamId" | "battleSingleId": id, "type":
 * BattleType, "bet": {...}, "reward": {...}, "endTime": server ms, "preset": name, "ownerName",
 * "ownerAvatarId", "inviterName", "levelEnemy", "alien": bool, "respawnable": RespawnableMode}.
 * ExistingId is the id of the lobby kind, the one its messages carry under
 * GetBattleIdMessageField(LobbyType).
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using AstroLords.Domain;

namespace Arena
{
    public class PresetBattleModel
    {
        /// <summary>
        /// Battle is the fallback kind: ExistingId, GetBattleIdMessageField and
        /// DeserializeLobbyType treat every value other than Single and Team as Battle.
        /// </summary>
        public enum LobbyTypeEnum
        {
            Single,
            Team,
            Battle
        }

        /// <summary>
        /// These keys serve both for reading lobby data and, through GetBattleIdMessageField, for
        /// the id field of messages about a lobby.
        /// </summary>
        private const string BattleIdField = "battleId";
        private const string TeamIdField = "battleTeamId";
        private const string SingleIdField = "battleSingleId";

        /// <summary>
        /// All three ids are read whatever the lobby kind, so data carrying several id keys keeps
        /// each of them. Missing keys fall back to empty strings, an enemy level of -1,
        /// BattleType.Unknown and RespawnableMode.Both.
        /// </summary>
        public PresetBattleModel(CommandData data)
        {
            LobbyType = DeserializeLobbyType(data);
            BattleId = data.GetString(BattleIdField, string.Empty);
            BattleTeamId = data.GetString(TeamIdField, string.Empty);
            BattleSingleId = data.GetString(SingleIdField, string.Empty);
            Type = (BattleType)data.GetInt("type", (int)BattleType.Unknown);
            Bet = ReadContainer(data, "bet");
            Reward = ReadContainer(data, "reward");
            // Without an end time, long.MaxValue makes EndTime compare later than any server time.
            EndTime = data.GetLong("endTime", long.MaxValue);
            BattlePresetType = data.GetString("preset", string.Empty);
            OwnerName = data.GetString("ownerName", string.Empty);
            OwnerAvatarId = data.GetString("ownerAvatarId", string.Empty);
            // This must follow the OwnerName line, because a missing inviter falls back to the
            // owner's name.
            InviterName = data.GetString("inviterName", OwnerName);
            LevelEnemy = data.GetInt("levelEnemy", -1);
            VsAlien = data.GetBool("alien", false);
            Respawnable = (RespawnableMode)data.GetInt("respawnable", (int)RespawnableMode.Both);
        }

        /// <summary>
        /// Builds a lobby on the client side. The id goes only to the property matching lobbyType
        /// and the other two stay empty, so ExistingId returns id. Null containers become empty
        /// ones, and owner, avatar and inviter are left empty.
        /// </summary>
        public PresetBattleModel(string id, LobbyTypeEnum lobbyType, BattleType type, EntityContainer reward, EntityContainer bet,
                                 long endTime, bool startImmediatelySent, int levelEnemy, bool vsAlien, string battlePresetType,
                                 RespawnableMode respawnable)
        {
            LobbyType = lobbyType;
            BattleId = lobbyType == LobbyTypeEnum.Battle ? id : string.Empty;
            BattleTeamId = lobbyType == LobbyTypeEnum.Team ? id : string.Empty;
            BattleSingleId = lobbyType == LobbyTypeEnum.Single ? id : string.Empty;
            Type = type;
            Reward = reward ?? new EntityContainer(false);
            Bet = bet ?? new EntityContainer(false);
            EndTime = endTime;
            StartImmediatelySent = startImmediatelySent;
            LevelEnemy = levelEnemy;
            VsAlien = vsAlien;
            BattlePresetType = battlePresetType ?? string.Empty;
            Respawnable = respawnable;
            OwnerName = string.Empty;
            OwnerAvatarId = string.Empty;
            InviterName = string.Empty;
        }

        /// <summary>
        /// An absent key yields a new empty container rather than null, so Bet and Reward always
        /// hold a container.
        /// </summary>
        private static EntityContainer ReadContainer(CommandData data, string key)
        {
            CommandData containerData = data.GetCommandDataOrNull(key);
            return containerData != null ? new EntityContainer(containerData) : new EntityContainer(false);
        }

        public LobbyTypeEnum LobbyType { get; private set; }

        public string BattleId { get; private set; }

        public string BattleTeamId { get; private set; }

        public string BattleSingleId { get; private set; }

        /// <summary>
        /// Example: data with battleTeamId "t1" and battleId "b1" gives LobbyType Team, so
        /// ExistingId is "t1" while BattleId still holds "b1".
        /// </summary>
        public string ExistingId
        {
            get
            {
                switch (LobbyType)
                {
                    case LobbyTypeEnum.Single:
                        return BattleSingleId;
                    case LobbyTypeEnum.Team:
                        return BattleTeamId;
                    default:
                        return BattleId;
                }
            }
        }

        public BattleType Type { get; private set; }

        public EntityContainer Bet { get; private set; }

        public EntityContainer Reward { get; private set; }

        public long EndTime { get; private set; }

        public string BattlePresetType { get; private set; }

        public string OwnerName { get; private set; }

        public string OwnerAvatarId { get; private set; }

        public string InviterName { get; private set; }

        public int LevelEnemy { get; private set; }

        public bool VsAlien { get; private set; }

        public RespawnableMode Respawnable { get; private set; }

        /// <summary>
        /// Set only by the client-side constructor or by OnStartImmediatelySent; nothing in this
        /// class clears it again.
        /// </summary>
        public bool StartImmediatelySent { get; private set; }

        /// <summary>
        /// The auto-join rules of a searched battle (single or team); open battles have none.
        /// </summary>
        public BattleTypeConfig AutoJoinConfig
        {
            get
            {
                // Yields null for open battles and also whenever either of ConfigAutoJoinBattle's
                // two entries is null, so callers must handle a missing config.
                if (LobbyType == LobbyTypeEnum.Battle || ConfigAutoJoinBattle.BattleWithAliens == null || ConfigAutoJoinBattle.BattleWithLords == null)
                {
                    return null;
                }
                return ConfigAutoJoinBattle.GetBattleCreationConfig(VsAlien, Type);
            }
        }

        public int MinTeamMembersForReady
        {
            get
            {
                BattleTypeConfig config = AutoJoinConfig;
                // Gives 0 whenever AutoJoinConfig is null.
                return config != null ? config.MinTeamMembersForReady : 0;
            }
        }

        public void OnStartImmediatelySent()
        {
            StartImmediatelySent = true;
        }

        /// <summary>
        /// Mirrors DeserializeLobbyType: the key returned for a kind is the one whose presence
        /// makes DeserializeLobbyType choose that kind.
        /// </summary>
        public static string GetBattleIdMessageField(LobbyTypeEnum lobbyType)
        {
            switch (lobbyType)
            {
                case LobbyTypeEnum.Single:
                    return SingleIdField;
                case LobbyTypeEnum.Team:
                    return TeamIdField;
                default:
                    return BattleIdField;
            }
        }

        /// <summary>
        /// The lobby kind named by the id field the data carries.
        /// </summary>
        public static LobbyTypeEnum DeserializeLobbyType(CommandData data)
        {
            // The order of checks decides overlaps: data with both single and team keys reads as
            // Single. Data with neither key, whether it has battleId or no id at all, reads as
            // Battle.
            if (data.ContainsKey(SingleIdField))
            {
                return LobbyTypeEnum.Single;
            }
            if (data.ContainsKey(TeamIdField))
            {
                return LobbyTypeEnum.Team;
            }
            return LobbyTypeEnum.Battle;
        }

        public override string ToString()
        {
            // Shows the id chosen by ExistingId, so the unused id fields stay out of the text.
            return string.Format("PresetBattleModel: {0} {1}, type {2}, preset {3}", LobbyType, ExistingId, Type, BattlePresetType);
        }
    }
}
