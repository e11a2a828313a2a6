/*
 * Shows the branches a building can take at its next level, one icon each, the chosen one marked;
 * a click on an icon opens the upgrade popup for that branch.
 */
using System.Collections.Generic;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuildingChooseBranchView : MonoBehaviour
    {
        [SerializeField] private UISprite _iconPrefab;
        [SerializeField] private UIGrid _iconsGrid;

        private readonly List<UISprite> _icons = new List<UISprite>();
        private readonly List<EntityType> _shownTypes = new List<EntityType>();

        /// <summary>
        /// The building types of the branch family that a building of the type can become at the
        /// next level: the type itself first. With withMaxedOut, those without such a level too.
        /// </summary>
        public static List<EntityType> GetShownBuildings(EntityType buildingType, int level, bool withMaxedOut)
        {
            var result = new List<EntityType>();
            var candidates = new List<EntityType> { buildingType };
            candidates.AddRange(BuildingConfig.GetBranches(buildingType));
            foreach (EntityType type in candidates)
            {
                BuildingConfig config = BuildingConfig.GetBuildingConfig(type);
                if (config == null)
                {
                    continue;
                }
                if (withMaxedOut || level + 1 <= config.MaxLevel)
                {
                    result.Add(type);
                }
            }
            return result;
        }

        public void Init(EntityType buildingType, int level, EntityType selectedBranch)
        {
            _shownTypes.Clear();
            _shownTypes.AddRange(GetShownBuildings(buildingType, level, false));
            _iconPrefab.gameObject.SetActive(false);
            AppUtils.AdjustViewsCount(_icons, _iconsGrid.gameObject, _iconPrefab, _shownTypes.Count);
            for (int i = 0; i < _shownTypes.Count; i++)
            {
                _icons[i].gameObject.SetActive(true);
                _icons[i].name = Entity.EntityTypeToName(_shownTypes[i]);
                AtlasManager.SetBuildingPicture(_shownTypes[i], _icons[i]);
                _icons[i].alpha = _shownTypes[i] == selectedBranch ? 1f : 0.5f;
            }
            _iconsGrid.repositionNow = true;
        }

        public void OnBranchClick(GameObject sender)
        {
            int index = _icons.FindIndex(icon => icon.gameObject == sender);
            if (index >= 0 && UpgradeBuildingView.Instance != null)
            {
                UpgradeBuildingView.Instance.ShowBranch(_shownTypes[index]);
            }
        }
    }
}
