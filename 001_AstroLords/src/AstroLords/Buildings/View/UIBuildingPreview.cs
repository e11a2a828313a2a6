/*
 * One branch offered in the branch popup: its picture, title and level.
 */
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// A preview row for one branch choice.
    /// </summary>
    public class UIBuildingPreview : MonoBehaviour
    {
        [SerializeField] private UISprite _icon;
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _level;

        /// <summary>
        /// Null when the branch has no building config.
        /// </summary>
        public BuildingConfig BranchConfiguration { get; private set; }

        /// <summary>
        /// The level is shown as given and is not checked against the branch's MaxLevel.
        /// </summary>
        public void InitializeChangeBranch(EntityType branch, int level)
        {
            BranchConfiguration = BuildingConfig.GetBuildingConfig(branch);
            AtlasManager.SetBuildingPicture(branch, _icon);
            _title.text = AstroLordsLocalization.GetBuildingTitle(branch);
            _level.text = level.ToString();
        }
    }
}
