using System;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Auction
{
    /// <summary>
    /// A lot of tritium on the auction: {"lotId", "tritium", "initialCost", "expireAt" (server
    /// time, ms), "lastBid": {...} or absent when nobody has bid}.
    /// </summary>
    [Serializable]
    public class LotInfo
    {
        public readonly string lotId;
        public readonly int tritiy;
        public readonly int initionalCost;
        public readonly long expireAt;
        public readonly LotBidInfo lastBid;

        public LotInfo(CommandData data)
        {
            lotId = data.GetString("lotId");
            tritiy = data.GetInt("tritium");
            initionalCost = data.GetInt("initialCost");
            expireAt = data.GetLong("expireAt");
            CommandData bidData = data.GetCommandDataOrNull("lastBid");
            lastBid = bidData != null ? new LotBidInfo(bidData) : null;
        }

        public long timeLeft
        {
            get { return Math.Max(0, expireAt - AppGlobalVariables.ServerTick); }
        }

        public string timeLeftFormatted
        {
            get { return timeLeft.ToDayHourMinutesSecondsString(3); }
        }
    }
}
