/*
 * Reads a quest's reward from server data into read-only fields, each with a fallback when its key
 * is absent: empty award and service names, a zero duration, and NONE for the base type. Entities
 * is always built, even when "entities" is missing, because the container constructor receives
 * whatever GetCommandDataOrNull returns.
 */
using Assets.Scripts.Clean.Configuration;
using Astrolords.Datatypes;
using AstroLords.Domain;

namespace AstroLords.Quests
{
    /// <summary>
    /// What a quest gives: {"entities": EntityContainer, "award": award name, "premiumService":
    /// service name, "premiumServiceDuration": ms, "baseType": asteroid type number}.
    /// </summary>
    public class QuestReward
    {
        public readonly EntityContainer Entities;
        public readonly string Award;
        public readonly string PremiumServiceName;
        public readonly long PremiumServiceDuration;
        public readonly BasesConfig.BaseType RewardBaseType;

        public QuestReward(CommandData data)
        {
            Entities = new EntityContainer(data.GetCommandDataOrNull("entities"), true, false);
            Award = data.GetString("award", string.Empty);
            PremiumServiceName = data.GetString("premiumService", string.Empty);
            PremiumServiceDuration = data.GetLong("premiumServiceDuration", 0);
            RewardBaseType = data.ContainsKey("baseType") ? (BasesConfig.BaseType)data.GetInt("baseType") : BasesConfig.BaseType.NONE;
        }
    }
}
