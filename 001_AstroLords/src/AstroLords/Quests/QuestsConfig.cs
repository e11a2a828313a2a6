/*
 * The quests' view settings ({"quests": [QuestViewConfig, ...]}, keyed by their "name"), and the
 * names of quests the client treats specially.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Quests
{
    public class QuestsConfig : BaseDataConfigInfo
    {
        public const string RateGame = "RATE_GAME";
        public const string MoreActions = "MORE_ACTIONS";

        public static QuestsConfig Instance { get; private set; }

        private readonly Dictionary<string, QuestViewConfig> _viewConfigs = new Dictionary<string, QuestViewConfig>();

        public QuestsConfig(CommandData data) : base(data)
        {
            Instance = this;
            foreach (CommandData quest in ConfigDataReader.ReadObjects(data, "quests"))
            {
                var config = new QuestViewConfig(quest);
                _viewConfigs[config.Name] = config;
            }
        }

        /// <summary>
        /// The view settings of the quest, or null for an unknown quest.
        /// </summary>
        public QuestViewConfig GetViewConfig(string questName)
        {
            QuestViewConfig config;
            return questName != null && _viewConfigs.TryGetValue(questName, out config) ? config : null;
        }
    }
}
