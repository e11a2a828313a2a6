/*
 * Shows a building now and after the upgrade: its picture at the current level and at the next
 * level of the chosen branch.
 */
using Assets.Scripts.Clean.Configuration;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuildingUpgradeIconsRow : MonoBehaviour
    {
        [SerializeField] private UISprite _currentIcon;
        [SerializeField] private UISprite _nextIcon;
        [SerializeField] private UILabel _currentLevel;
        [SerializeField] private UILabel _nextLevel;

        public static BasesConfig.BaseType ShownBaseType
        {
            get { return BaseView2.ShownBase == null ? BasesConfig.BaseType.NONE : BaseView2.ShownBase.Type; }
        }

        public void Init(EntityType buildingType, EntityType branch, int level)
        {
            _currentIcon.gameObject.SetActive(level > 0);
            _currentIcon.spriteName = AtlasManager.GetBuildingPictureName(buildingType, level, ShownBaseType);
            _nextIcon.spriteName = AtlasManager.GetBuildingPictureName(branch, level + 1, ShownBaseType);
            _currentLevel.text = level.ToString();
            _nextLevel.text = (level + 1).ToString();
        }
    }
}
