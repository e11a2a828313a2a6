/*
 * The player's sciences: one per science of the science config, the one being studied and the
 * study queue. Data: {"sciences": [ScienceInfo data, ...], "studiedScience": {"name"} or null,
 * "queue": [{"name", "level"}, ...]}. A queued study's level is the level it will reach: the
 * science's level plus one, plus one more while the science itself is studied, plus one for each
 * earlier study of it in the queue.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    [Serializable]
    public class ScienceStorageInfo : DomainObject
    {
        private readonly List<ScienceInfo> _allSciences = new List<ScienceInfo>();
        private readonly List<ScienceQueueInfo> _studiedQueue = new List<ScienceQueueInfo>();
        private ScienceInfo _studiedScience;

        public readonly BindingProperty<ScienceInfo> studiedScienceProperty;

        public ScienceStorageInfo()
        {
            studiedScienceProperty = new BindingProperty<ScienceInfo>(() => studiedScience, value => studiedScience = value);
            if (ScienceConfig.Instance != null)
            {
                foreach (string name in ScienceConfig.Instance.ScienceNames)
                {
                    _allSciences.Add(new ScienceInfo(name, ScienceConfig.Instance.GetScienceCategory(name), this));
                }
            }
        }

        public ScienceStorageInfo(CommandData data)
            : this()
        {
            ApplyCommandData(data);
        }

        [Bindable]
        public virtual ScienceInfo studiedScience
        {
            get { return _studiedScience; }
            set { _studiedScience = value; }
        }

        public List<ScienceInfo> allSciences
        {
            get { return _allSciences; }
        }

        public List<ScienceQueueInfo> studiedQueue
        {
            get { return _studiedQueue; }
        }

        public void ApplyCommandData(CommandData data)
        {
            if (data == null)
            {
                return;
            }
            foreach (CommandData scienceData in data.GetArray("sciences", new System.Collections.ArrayList()))
            {
                ScienceInfo science = FindByName(scienceData.GetString("name"));
                if (science == null)
                {
                    science = new ScienceInfo(scienceData);
                    science.storage = this;
                    _allSciences.Add(science);
                }
                else
                {
                    science.ApplyCommandData(scienceData);
                }
            }

            CommandData studied = data.GetCommandDataOrNull("studiedScience");
            ScienceInfo studiedScienceInfo = studied != null ? FindByName(studied.GetString("name")) : null;
            if (studiedScienceInfo != null && studiedScienceInfo.state != ScienceState.NOT_INITIALIZED)
            {
                studiedScienceInfo.state = ScienceState.PROGRESSING;
            }
            studiedScience = studiedScienceInfo;

            _studiedQueue.Clear();
            foreach (CommandData queueData in data.GetArray("queue", new System.Collections.ArrayList()))
            {
                ScienceInfo science = FindByName(queueData.GetString("name"));
                if (science != null)
                {
                    _studiedQueue.Add(new ScienceQueueInfo(science, queueData.GetInt("level", science.nextLevel)));
                }
            }
            updateScienceQueue();

            foreach (ScienceInfo science in _allSciences)
            {
                science.UpdateLinkOpen();
            }
        }

        /// <summary>
        /// The science of the key ("CATEGORY_name", or the bare name, which is unique too); null
        /// when there is none.
        /// </summary>
        public ScienceInfo scienceByName(string key)
        {
            foreach (ScienceInfo science in _allSciences)
            {
                if (science.key == key || science.name == key)
                {
                    return science;
                }
            }
            return null;
        }

        public bool IsScienceStudied(string name, int level)
        {
            ScienceInfo science = FindByName(name);
            return science != null && science.level >= level;
        }

        /// <summary>
        /// The science becomes the one studied: it leaves the queue, and the science studied until
        /// now is suspended.
        /// </summary>
        public void setLearnScience(ScienceInfo science)
        {
            if (_studiedScience != null && _studiedScience != science)
            {
                _studiedScience.state = ScienceState.SUSPENDED;
            }
            int ind = science.IndInQueue;
            if (ind != -1)
            {
                _studiedQueue.RemoveAt(ind);
            }
            science.state = ScienceState.PROGRESSING;
            studiedScience = science;
            updateScienceQueue();
        }

        /// <summary>
        /// The study ended: the first queued science is studied next, or none.
        /// </summary>
        public void learnNextScience()
        {
            if (_studiedQueue.Count == 0)
            {
                studiedScience = null;
                return;
            }
            ScienceInfo next = _studiedQueue[0].science;
            _studiedQueue.RemoveAt(0);
            next.spentResearchPoints = 0;
            next.state = ScienceState.PROGRESSING;
            studiedScience = next;
            updateScienceQueue();
        }

        public void setScienceQueue(List<ScienceQueueInfo> queue)
        {
            _studiedQueue.Clear();
            _studiedQueue.AddRange(queue);
            updateScienceQueue();
        }

        /// <summary>
        /// Sets the level each queued study will reach.
        /// </summary>
        public void updateScienceQueue()
        {
            for (int i = 0; i < _studiedQueue.Count; i++)
            {
                ScienceInfo science = _studiedQueue[i].science;
                int level = science.level + 1;
                if (science == _studiedScience)
                {
                    level++;
                }
                for (int j = 0; j < i; j++)
                {
                    if (_studiedQueue[j].science == science)
                    {
                        level++;
                    }
                }
                _studiedQueue[i].level = level;
            }
        }

        public void replaceSciencesInQueue(ScienceQueueInfo source, ScienceQueueInfo target)
        {
            int sourceInd = _studiedQueue.IndexOf(source);
            int targetInd = _studiedQueue.IndexOf(target);
            if (sourceInd == -1 || targetInd == -1)
            {
                return;
            }
            _studiedQueue[sourceInd] = target;
            _studiedQueue[targetInd] = source;
        }

        /// <summary>
        /// After the science's level changed: the sciences that require it (and the science
        /// itself) take whether their requirements are met anew.
        /// </summary>
        public void applyRequirementsForScience(ScienceInfo science)
        {
            science.UpdateLinkOpen();
            foreach (ScienceInfo other in _allSciences)
            {
                foreach (ScienceInfo requirement in other.requirements)
                {
                    if (requirement.name == science.name)
                    {
                        other.UpdateLinkOpen();
                        break;
                    }
                }
            }
        }

        private ScienceInfo FindByName(string name)
        {
            foreach (ScienceInfo science in _allSciences)
            {
                if (science.name == name)
                {
                    return science;
                }
            }
            return null;
        }
    }
}
