/*
 * Shows the pictures of a building at each level of its branch, the current one marked.
 */
using System.Collections.Generic;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuildingUpgradeIcons : MonoBehaviour
    {
        [SerializeField] private UISprite _iconPrefab;
        [SerializeField] private UIGrid _iconsGrid;

        private readonly List<UISprite> _icons = new List<UISprite>();

        /// <summary>
        /// Shows one icon per level of the branch's config, falling back to rootType's config if
        /// the branch has none. With neither config, maxLevel is 0 and no icons are shown.
        /// </summary>
        public void Init(EntityType rootType, EntityType branch, int level)
        {
            BuildingConfig config = BuildingConfig.GetBuildingConfig(branch) ?? BuildingConfig.GetBuildingConfig(rootType);
            int maxLevel = config == null ? 0 : config.MaxLevel;
            _iconPrefab.gameObject.SetActive(false);
            AppUtils.AdjustViewsCount(_icons, _iconsGrid.gameObject, _iconPrefab, maxLevel);
            for (int i = 0; i < maxLevel; i++)
            {
                int iconLevel = i + 1;
                // Levels already reached show the root picture and later levels show the branch.
                // For example, at level 2 of 5, icons 1–2 show rootType and 3–5 show branch; only
                // icon 3, the next level, is at full alpha.
                EntityType type = iconLevel <= level ? rootType : branch;
                _icons[i].gameObject.SetActive(true);
                _icons[i].spriteName = AtlasManager.GetBuildingPictureName(type, iconLevel, BuildingUpgradeIconsRow.ShownBaseType);
                _icons[i].alpha = iconLevel == level + 1 ? 1f : 0.5f;
            }
            _iconsGrid.repositionNow = true;
        }
    }
}
