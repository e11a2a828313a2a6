using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;

namespace AstroLords.Domain.Espionage
{
    /// <summary>
    /// Spies of one player tied to a base: {"username", "playerType", "spies", "base": BaseInfo}.
    /// In a base's espionage storage the player is the one spying on that base; in the cloud's
    /// list of a base's activities the player owns the base under "base".
    /// </summary>
    public class EspionageActivityInfo
    {
        public readonly string username;
        public readonly PlayerType playerType;
        public readonly int spies;
        public readonly BaseInfo baseInfo;

        public EspionageActivityInfo(CommandData data)
        {
            username = data.GetString("username", string.Empty).ToUpper();
            playerType = data.ContainsKey("playerType")
                ? (PlayerType)data.GetInt("playerType")
                : DiplomacyService.GetPlayerTypeFromName(username);
            spies = data.GetInt("spies", 0);
            CommandData baseData = data.GetCommandDataOrNull("base");
            baseInfo = baseData != null ? new BaseInfo(baseData) : null;
        }

        public string playerName
        {
            get { return username; }
        }
    }
}
