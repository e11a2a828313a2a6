/*
 * Drives the main building upgrade panel by filling the level header and two level views, one for
 * the given level and one for the next level up.
 */
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class MainBuildingUpgradeView : MonoBehaviour
    {
        [SerializeField]
        private LevelChangePanel _levelChangePanel;

        [SerializeField]
        private MainBuildingUpgradeLevelView _currLevelView;

        [SerializeField]
        private MainBuildingUpgradeLevelView _nextLevelView;

        public void Init(int level) 
        {
            // For example, Init(3) makes the panel show 3 → 4 and fills the two views with level 3
            // and level 4 values.
            _levelChangePanel.UpdateLevels(level, level + 1);
            _currLevelView.InitLevel(level);
            _nextLevelView.InitLevel(level + 1);
        }
    }
}
