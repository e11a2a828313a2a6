/*
 * One science of the player: the level learned, the state of its study and its progress. Data:
 * {"name", "category" (TreeScienceType name or number), "level", "state" (ScienceState name),
 * "activated", "spentResearchPoints", "startTime" (ms), "delay" (ms)}; a science named only with a
 * level is a requirement ("unions" at level 2). The level being studied is level + 1: its config
 * is currentLevelConfig. A learned level works once it is activated: until then isActivated is
 * false (a study that ends in COMPLETED, not ACTIVATED, waits for it).
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Domain
{
    [Serializable]
    public class ScienceInfo : BaseScienceInfo
    {
        private TreeScienceType? _type;
        private ScienceConfigInfo _config;
        private bool? _isLinkOpen;

        public ScienceInfo(CommandData data)
        {
            isActivated = true;
            state = ScienceState.Default;
            ApplyCommandData(data);
        }

        public ScienceInfo(string name, TreeScienceType type, ScienceStorageInfo storage)
        {
            this.name = name;
            _type = type;
            this.storage = storage;
            isActivated = true;
            state = ScienceState.Default;
        }

        /// <summary>
        /// The storage the science belongs to; null for a requirement or a config's science.
        /// </summary>
        public ScienceStorageInfo storage { get; set; }

        public ScienceState state { get; set; }

        public bool isActivated { get; set; }

        public double spentResearchPoints { get; set; }

        public long startTime { get; set; }

        public long TicksToLearnScienceAtCurrSpeed { get; set; }

        public double leftTime { get; set; }

        public long delay { get; set; }

        public TreeScienceType type
        {
            get { return _type.HasValue ? _type.Value : config.type; }
        }

        public string key
        {
            get { return type.ToString() + '_' + name; }
        }

        public ScienceConfigInfo config
        {
            get
            {
                if (_config == null || _config.levels.Count == 0)
                {
                    _config = ScienceConfigInfo.GetConfig(name, _type.HasValue ? _type.Value : default(TreeScienceType));
                }
                return _config;
            }
        }

        public override int maxLevel
        {
            get { return config.levels.Count; }
        }

        public int nextLevel
        {
            get { return level + 1; }
        }

        /// <summary>
        /// The config of the level being (or to be) studied, the last one once all are learned.
        /// </summary>
        public ScienceLevelConfigInfo currentLevelConfig
        {
            get { return LevelConfig(Mathf.Clamp(level + 1, 1, maxLevel)); }
        }

        /// <summary>
        /// The config of the level learned; null before the first.
        /// </summary>
        public ScienceLevelConfigInfo showedCurrentLevelConfig
        {
            get { return level >= 1 ? LevelConfig(Mathf.Min(level, maxLevel)) : null; }
        }

        public ScienceLevelConfigInfo showedNextLevelConfig
        {
            get { return currentLevelConfig; }
        }

        public bool isClosed
        {
            get { return level >= maxLevel; }
        }

        /// <summary>
        /// The sciences the next level requires.
        /// </summary>
        public List<ScienceInfo> requirements
        {
            get
            {
                ScienceLevelConfigInfo next = showedNextLevelConfig;
                return next != null ? next.requirements : new List<ScienceInfo>();
            }
        }

        public bool isLinked
        {
            get { return requirements.Count > 0; }
        }

        /// <summary>
        /// Whether every science the next level requires is learned to its level.
        /// </summary>
        public bool isLinkOpen
        {
            get
            {
                if (!_isLinkOpen.HasValue)
                {
                    UpdateLinkOpen();
                }
                return _isLinkOpen.Value;
            }
        }

        public bool isLinkExistByIndex(int index)
        {
            return index >= 0 && index < requirements.Count;
        }

        public bool isLinkOpenByIndex(int index)
        {
            if (!isLinkExistByIndex(index))
            {
                return false;
            }
            ScienceInfo requirement = requirements[index];
            return storage != null && storage.IsScienceStudied(requirement.name, requirement.level);
        }

        /// <summary>
        /// Whether the player lacks the deuterium the next level asks for.
        /// </summary>
        public bool isExpensive
        {
            get
            {
                ScienceLevelConfigInfo next = showedNextLevelConfig;
                return !isClosed && next != null && PlayerModel.CurrPlayer != null
                    && PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) < next.deuterium;
            }
        }

        public int IndInQueue
        {
            get
            {
                if (storage == null)
                {
                    return -1;
                }
                for (int i = 0; i < storage.studiedQueue.Count; i++)
                {
                    if (storage.studiedQueue[i].science == this)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        public bool IsInQueue
        {
            get { return IndInQueue != -1; }
        }

        /// <summary>
        /// The state shown for the science (Blocked, IsDisabled, Start, ...).
        /// </summary>
        public ScienceState State
        {
            get { return ScienceInfoPopUp.stateByScience(this); }
        }

        public Vector2 position
        {
            get { return SciencesVisualizationConfig.Instance != null ? SciencesVisualizationConfig.Instance.GetPos(name) : Vector2.zero; }
        }

        public DateTime endTime
        {
            get { return AppUtils.localDateByTimestamp(startTime + TicksToLearnScienceAtCurrSpeed); }
        }

        /// <summary>
        /// The part of the level studied, from 0 to 1.
        /// </summary>
        public double LearningProgress
        {
            get
            {
                ScienceLevelConfigInfo levelConfig = currentLevelConfig;
                if (levelConfig == null || levelConfig.skillPoints <= 0)
                {
                    return 0;
                }
                return Math.Min(1d, Math.Max(0d, spentResearchPoints / levelConfig.skillPoints));
            }
        }

        public string ShownDetailedProgress
        {
            get { return string.Format("{0:0.0}%", LearningProgress * 100d); }
        }

        public string getLocalizedTitle
        {
            get { return AstroLordsLocalization.getFormat(ScienceConstants.scienceTitleFormat, name); }
        }

        public string getLocalizedDescription
        {
            get { return AstroLordsLocalization.getFormat("sciences_{0}_description", name); }
        }

        public string getLocalizedPictureName
        {
            get { return AstroLordsLocalization.getImageFormat(ScienceConstants.sciencePictureFormat, name); }
        }

        public string GetLocalizedTitleWithLevel()
        {
            return getLocalizedTitle + " " + level;
        }

        public void ApplyCommandData(CommandData data)
        {
            if (data.ContainsKey("name"))
            {
                name = data.GetString("name");
            }
            if (data.ContainsKey("category"))
            {
                object category = data.GetRawValue("category");
                _type = category is string
                    ? (TreeScienceType)Enum.Parse(typeof(TreeScienceType), (string)category, true)
                    : (TreeScienceType)data.GetInt("category");
            }
            if (data.ContainsKey("level"))
            {
                level = data.GetInt("level");
            }
            if (data.ContainsKey("state"))
            {
                string stateName = data.GetString("state");
                state = Enum.IsDefined(typeof(ScienceState), stateName)
                    ? (ScienceState)Enum.Parse(typeof(ScienceState), stateName) : ScienceState.Default;
                isActivated = state != ScienceState.COMPLETED;
            }
            if (data.ContainsKey("activated"))
            {
                isActivated = data.GetBool("activated");
            }
            if (data.ContainsKey("spentResearchPoints"))
            {
                spentResearchPoints = data.GetFloat("spentResearchPoints");
            }
            if (data.ContainsKey("startTime"))
            {
                startTime = data.GetLong("startTime");
            }
            if (data.ContainsKey("delay"))
            {
                delay = data.GetLong("delay");
            }
        }

        /// <summary>
        /// Forgets the study: no points spent, no times, and a study state falls back to Default.
        /// </summary>
        public void resetData()
        {
            spentResearchPoints = 0;
            startTime = 0;
            leftTime = 0;
            TicksToLearnScienceAtCurrSpeed = 0;
            delay = 0;
            if (state == ScienceState.PROGRESSING || state == ScienceState.SUSPENDED || state == ScienceState.NOT_INITIALIZED)
            {
                state = ScienceState.Default;
            }
        }

        /// <summary>
        /// Takes whether the next level's requirements are met anew from the storage.
        /// </summary>
        public void UpdateLinkOpen()
        {
            bool open = true;
            foreach (ScienceInfo requirement in requirements)
            {
                if (storage == null || !storage.IsScienceStudied(requirement.name, requirement.level))
                {
                    open = false;
                    break;
                }
            }
            _isLinkOpen = open;
        }

        private ScienceLevelConfigInfo LevelConfig(int levelNumber)
        {
            List<ScienceLevelConfigInfo> levels = config.levels;
            return levelNumber >= 1 && levelNumber <= levels.Count ? levels[levelNumber - 1] : null;
        }
    }
}
