using System;
using System.Collections.Generic;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// The tutorial controls currently on screen, found by id and name, and the presses of them.
    /// </summary>
    public class TutorialControlsModel
    {
        private static TutorialControlsModel _instance;

        private readonly List<TutorialControl> _controls = new List<TutorialControl>();

        /// <summary>
        /// Control id and name of a pressed control.
        /// </summary>
        public event Action<int, string> OnButtonPressedEvent;

        public static TutorialControlsModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TutorialControlsModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The tutorial version of the player, which decides the tutorial's script.
        /// </summary>
        public static string TutorialVersion { get; private set; }

        public static void SetTutorialVersion(string tutorialVersion)
        {
            TutorialVersion = tutorialVersion;
        }

        public void Register(TutorialControl control)
        {
            if (!_controls.Contains(control))
            {
                _controls.Add(control);
            }
        }

        public void Unregister(TutorialControl control)
        {
            _controls.Remove(control);
        }

        /// <summary>
        /// The first control with the id whose name matches; an empty name matches any.
        /// </summary>
        public TutorialControl GetControl(int id, string name)
        {
            _controls.RemoveAll(c => c == null);
            foreach (TutorialControl control in _controls)
            {
                if (control.Id == id && (string.IsNullOrEmpty(name) || control.Name == name))
                {
                    return control;
                }
            }
            return null;
        }

        public void OnButtonPressed(TutorialControl control)
        {
            if (OnButtonPressedEvent != null)
            {
                OnButtonPressedEvent(control.Id, control.Name);
            }
        }
    }
}
