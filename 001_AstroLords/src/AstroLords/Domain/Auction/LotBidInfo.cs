/*
 * Parses a lot's top bid from command data and decides whether the bid belongs to the current
 * player. The participant's name may arrive as a nested object or as a plain string.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Player;

namespace AstroLords.Domain.Auction
{
    /// <summary>
    /// The highest bid on an auction lot: {"bid", "participant": {"name"} or "<name>", "isMyOne"}.
    /// A bid without a participant's name is the player's own.
    /// </summary>
    [Serializable]
    public class LotBidInfo
    {
        [Serializable]
        public class ParticipantInfo
        {
            public readonly string Name;

            public ParticipantInfo(string name)
            {
                Name = name ?? string.Empty;
            }
        }

        public readonly int bid;
        public readonly ParticipantInfo participant;
        public readonly bool isMyOne;

        public LotBidInfo(CommandData data)
        {
            bid = data.GetInt("bid");
            string name = string.Empty;
            if (data.ContainsKey(AuctionConstants.Participant))
            {
                // When "participant" is not a nested object, its value is read as the name string
                // itself.
                CommandData participantData = data.GetCommandDataOrNull(AuctionConstants.Participant);
                name = participantData != null
                    ? participantData.GetString("name", string.Empty)
                    : data.GetString(AuctionConstants.Participant, string.Empty);
            }
            participant = new ParticipantInfo(name);
            // The server's "isMyOne" flag wins when present. Without it, the bid is the player's
            // own if the name is empty or matches the current player's name ignoring case.
            isMyOne = data.GetBool("isMyOne", string.IsNullOrEmpty(name) || IsCurrentPlayer(name));
        }

        private static bool IsCurrentPlayer(string name)
        {
            return PlayerModel.CurrPlayer != null && string.Equals(PlayerModel.CurrPlayer.Name, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
