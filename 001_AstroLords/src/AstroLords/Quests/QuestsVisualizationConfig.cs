/*
 * Quest presentation extras: the Steam achievement a finished quest unlocks
 * ({"steamAchievements": {"<quest name>": "<achievement>"}}).
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Quests
{
    public class QuestsVisualizationConfig : BaseDataConfigInfo
    {
        public static QuestsVisualizationConfig Instance { get; private set; }

        private readonly Dictionary<string, string> _steamAchievements = new Dictionary<string, string>();

        public QuestsVisualizationConfig(CommandData data) : base(data)
        {
            Instance = this;
            if (data.ContainsKey("steamAchievements"))
            {
                CommandData achievements = data.GetCommandData("steamAchievements");
                foreach (string quest in achievements.GetKeys())
                {
                    _steamAchievements[quest] = achievements.GetString(quest);
                }
            }
        }

        /// <summary>
        /// The achievement of the quest, or null when it has none.
        /// </summary>
        public string GetSteamAchivementName(string questName)
        {
            string achievement;
            return _steamAchievements.TryGetValue(questName, out achievement) ? achievement : null;
        }
    }
}
