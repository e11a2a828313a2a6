/*
 * Registers a UI element with TutorialHideableButtonsModel under ShowableName so the tutorial can
 * hide or show it; Hide and Show toggle the optional target object. Registration happens on
 * enable. It happens again whenever the name or the default visibility changes, and any existing
 * entry for the name is removed first. The entry is removed when the object is destroyed.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialShowableControl : MonoBehaviour
    {
        public string ShowableName;

        [SerializeField]
        private bool _shownByDefault;

        [SerializeField]
        private GameObject _objToShow;

        private bool _hidden;

        public bool ShownByDefault
        {
            get { return _shownByDefault; }
            set
            {
                // Re-registers only on a real change, so the model sees the new default.
                if (_shownByDefault == value) return;
                if (TutorialHideableButtonsModel.ShowableExists(ShowableName)) TutorialHideableButtonsModel.RemoveShowable(ShowableName);
                _shownByDefault = value;
                TutorialHideableButtonsModel.AddShowable(this);
            }
        }

        protected virtual void OnEnable()
        {
            TutorialHideableButtonsModel.AddShowable(this);
        }

        protected virtual void OnDestroy()
        {
            // Skips removal when no name is set.
            if (!string.IsNullOrEmpty(ShowableName)) TutorialHideableButtonsModel.RemoveShowable(ShowableName);
        }

        public void SetShowableName(string name)
        {
            if (TutorialHideableButtonsModel.ShowableExists(ShowableName)) TutorialHideableButtonsModel.RemoveShowable(ShowableName);
            ShowableName = name;
            TutorialHideableButtonsModel.AddShowable(this);
        }

        public virtual void Hide()
        {
            _hidden = true;
            if (_objToShow != null) _objToShow.SetActive(false);
        }

        public virtual void Show()
        {
            _hidden = false;
            if (_objToShow != null) _objToShow.SetActive(true);
        }
    }
}
