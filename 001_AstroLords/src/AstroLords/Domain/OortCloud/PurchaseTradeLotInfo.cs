using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>
    /// Another player's lot the player can buy: besides the lot, {"username" (the seller), "base"
    /// (the seller's base), "isLocal" (on this base's own market rather than the global one)}.
    /// </summary>
    public class PurchaseTradeLotInfo : BaseTradeLotInfo
    {
        public string username;
        public readonly BaseInfo baseInfo;
        public readonly bool IsLocal;

        public PurchaseTradeLotInfo(CommandData data)
            : base(data)
        {
            username = data.GetString("username", string.Empty);
            CommandData baseData = data.GetCommandDataOrNull("base");
            baseInfo = baseData != null ? new BaseInfo(baseData) : null;
            IsLocal = data.GetBool("isLocal", true);
        }
    }
}
