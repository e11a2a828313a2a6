using System.Collections.Generic;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// The parts of the screen the tutorial hides until it unblocks them. During the tutorial a
    /// part is shown as its steps set it, or else as its own default; outside the tutorial every
    /// part is shown.
    /// </summary>
    public static class TutorialHideableButtonsModel
    {
        private static readonly Dictionary<string, TutorialShowableControl> _showables = new Dictionary<string, TutorialShowableControl>();
        private static readonly Dictionary<string, bool> _setStates = new Dictionary<string, bool>();

        /// <summary>
        /// Forgets the states the steps set and shows every part as it should be now.
        /// </summary>
        public static void Init()
        {
            _setStates.Clear();
            ApplyAll();
        }

        public static void Destroy()
        {
            _setStates.Clear();
            _showables.Clear();
        }

        public static bool ShowableExists(string name)
        {
            return !string.IsNullOrEmpty(name) && _showables.ContainsKey(name);
        }

        public static void AddShowable(TutorialShowableControl showable)
        {
            if (showable == null || string.IsNullOrEmpty(showable.ShowableName))
            {
                return;
            }
            _showables[showable.ShowableName] = showable;
            Apply(showable);
        }

        public static void RemoveShowable(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                _showables.Remove(name);
            }
        }

        public static void SetShowableShown(string name, bool shown)
        {
            _setStates[name] = shown;
            TutorialShowableControl showable;
            if (_showables.TryGetValue(name, out showable))
            {
                Apply(showable);
            }
        }

        /// <summary>
        /// Drops the state a step set, so the part goes back to its default.
        /// </summary>
        public static void SetShowableDefaultState(string name)
        {
            _setStates.Remove(name);
            TutorialShowableControl showable;
            if (_showables.TryGetValue(name, out showable))
            {
                Apply(showable);
            }
        }

        public static bool ShowableShown(string name)
        {
            bool shown;
            if (_setStates.TryGetValue(name, out shown))
            {
                return shown;
            }
            if (!TutorialController.IsPlaying)
            {
                return true;
            }
            TutorialShowableControl showable;
            return !_showables.TryGetValue(name, out showable) || showable == null || showable.ShownByDefault;
        }

        /// <summary>
        /// Whether the tutorial lets the player use that part now.
        /// </summary>
        public static bool IsHideableUnblocked(string name)
        {
            return ShowableShown(name);
        }

        private static void ApplyAll()
        {
            foreach (TutorialShowableControl showable in new List<TutorialShowableControl>(_showables.Values))
            {
                Apply(showable);
            }
        }

        private static void Apply(TutorialShowableControl showable)
        {
            if (showable == null)
            {
                return;
            }
            if (ShowableShown(showable.ShowableName))
            {
                showable.Show();
            }
            else
            {
                showable.Hide();
            }
        }
    }
}
