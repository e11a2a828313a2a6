/*
 * Shows a building's current and next level on any number of labels. UpdateLevels writes the
 * current level to every label in the first list and the next level to every label in the second.
 * A label whose level is below 1 is hidden instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Used to show current building level and some kind of "after level up" building level. 
    /// </summary>
    public class LevelChangePanel : MonoBehaviour
    {
        /// <summary>
        /// A labels representing current building level.
        /// </summary>
        [SerializeField]
        private List<UILabel> _currentLevelLabels = new List<UILabel>();

        /// <summary>
        /// A labels representing after-current building level
        /// </summary>
        [SerializeField]
        private List<UILabel> _futureLevelLabels = new List<UILabel>();

        /// <summary>
        /// Update the labels with given levels
        /// </summary>
        /// <param name="currLevel">Current level</param>
        /// <param name="nextLevel">Next level</param>
        public void UpdateLevels(int currLevel, int nextLevel)
        {
            foreach (UILabel currentLabel in _currentLevelLabels)
            {
                // A level of 0 or less hides the label instead of showing "0"; UpdateLevels(0, 1)
                // shows only the next level.
                if (currLevel < 1)
                {
                    currentLabel.gameObject.SetActive(false);
                }
                else
                {
                    currentLabel.gameObject.SetActive(true);
                    currentLabel.text = currLevel.ToString();
                }
            }

            foreach (UILabel futureLabel in _futureLevelLabels)
            {
                // Checked separately from the current level, so UpdateLevels(3, 0) shows 3 and
                // hides every next-level label.
                if (nextLevel < 1)
                {
                    futureLabel.gameObject.SetActive(false);
                }
                else
                {
                    futureLabel.gameObject.SetActive(true);
                    futureLabel.text = nextLevel.ToString();
                }
            }
        }
    }
}
