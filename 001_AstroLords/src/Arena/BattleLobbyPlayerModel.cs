/*
 * A player in the joined battle lobby: {"username", "avatarId", "lordId", "lobbyId" (players who
 * came as one team share it), "owner": bool, "status": StatusInBattle, "shipState": ShipState,
 * "kicked": bool, "kickedAt": server ms}.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;

namespace Arena
{
    public class BattleLobbyPlayerModel
    {
        public enum StatusInBattle
        {
            NotReady,
            Ready,
            Idle,
            InBattle,
            Dead
        }

        public BattleLobbyPlayerModel(CommandData data)
        {
            UserName = data.GetString("username", string.Empty);
            AvatarUrl = data.GetString("avatarId", string.Empty);
            LordId = data.GetLong("lordId", -1L);
            LobbyId = data.GetString("lobbyId", UserName);
            IsOwner = data.GetBool("owner", false);
            Status = (StatusInBattle)data.GetInt("status", (int)StatusInBattle.NotReady);
            ShipStateInBattle = (ShipState)data.GetInt("shipState", (int)ShipState.NotInitialized);
            Kicked = data.GetBool("kicked", false);
            KickedAt = data.GetLong("kickedAt", 0L);
        }

        /// <summary>
        /// A player known only by lobby id (for checking how teams can be formed).
        /// </summary>
        public BattleLobbyPlayerModel(string lobbyId)
        {
            LobbyId = lobbyId;
            UserName = string.Empty;
            AvatarUrl = string.Empty;
            LordId = -1;
        }

        public string UserName { get; private set; }

        public string AvatarUrl { get; private set; }

        public long LordId { get; private set; }

        public string LobbyId { get; private set; }

        public bool IsOwner { get; private set; }

        public StatusInBattle Status { get; set; }

        public ShipState ShipStateInBattle { get; private set; }

        public bool Kicked { get; private set; }

        public long KickedAt { get; private set; }

        public bool IsCurrent
        {
            get { return UserName == PlayerModel.CurrPlayerName; }
        }

        /// <summary>
        /// Ready, or already past that: in the battle or dead in it.
        /// </summary>
        public bool IsReady
        {
            get { return Status == StatusInBattle.Ready || Status == StatusInBattle.InBattle || Status == StatusInBattle.Dead; }
        }

        public bool InBattle
        {
            get { return Status == StatusInBattle.InBattle; }
        }

        public bool Destroyed
        {
            get { return Status == StatusInBattle.Dead; }
        }

        public void SetKicked(long kickedAt)
        {
            Kicked = true;
            KickedAt = kickedAt;
        }

        public override string ToString()
        {
            return string.Format("BattleLobbyPlayerModel: {0}, lobby {1}, {2}", UserName, LobbyId, Status);
        }
    }
}
