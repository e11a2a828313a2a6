using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// One step of a tutorial chapter. A milestone step, once done, is saved as the player's
    /// progress; an optional step is skipped when it can't be done now; a facultative one may be
    /// left undone. While it is the current step, its tip (a localization key) is shown with its
    /// advisor; a positive duration completes it after that many seconds.
    /// </summary>
    public abstract class TutorialStep
    {
        public string Name;
        public bool IsMilestone;
        public bool IsOptional;
        public bool IsFacultative;
        public string OnCurrentTipKey;
        public Advisors OnCurrentTipAdvisor;
        public float Duration;

        private float _becameCurrentTime;

        protected TutorialStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
            Advisors onCurrentTipAdvisor, float duration)
        {
            Name = name;
            IsMilestone = isMilestone;
            IsOptional = isOptional;
            IsFacultative = isFacultative;
            OnCurrentTipKey = onCurrentTipKey;
            OnCurrentTipAdvisor = onCurrentTipAdvisor;
            Duration = duration;
        }

        public abstract TutorialStep Clone();

        public abstract string DefaultDebugName { get; }

        /// <summary>
        /// Whether the step can be done on the current screen.
        /// </summary>
        public abstract bool IsAccessible { get; }

        public virtual void OnEditingGUI()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Name");
            Name = GUILayout.TextField(Name ?? string.Empty);
            IsMilestone = GUILayout.Toggle(IsMilestone, "Milestone");
            IsOptional = GUILayout.Toggle(IsOptional, "Optional");
            IsFacultative = GUILayout.Toggle(IsFacultative, "Facultative");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Tip key");
            OnCurrentTipKey = GUILayout.TextField(OnCurrentTipKey ?? string.Empty);
            GUILayout.Label("Duration");
            float.TryParse(GUILayout.TextField(Duration.ToString()), out Duration);
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Called for every step when its chapter starts playing.
        /// </summary>
        public virtual void OnTutorialStart()
        {
        }

        /// <summary>
        /// Called for every step when its chapter stops playing.
        /// </summary>
        public virtual void OnTutorialEnd()
        {
        }

        public virtual void OnBecameCurrentStep()
        {
            _becameCurrentTime = Time.time;
        }

        /// <summary>
        /// Called each frame while the step is current.
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Whether the step's own time has run out.
        /// </summary>
        public bool DurationPassed
        {
            get { return Duration > 0f && Time.time - _becameCurrentTime >= Duration; }
        }
    }
}
