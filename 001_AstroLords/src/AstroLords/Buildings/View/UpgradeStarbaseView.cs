/*
 * The starbase's figures in the upgrade popup, now and at the next level of the chosen branch.
 * The next values keep the buffs that do not come from the starbase building.
 */
using AstroLords.Base.Buildings;
using AstroLords.Domain.Config;
using AstroLords.Domain.Hangar.Starbase;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class UpgradeStarbaseView : MonoBehaviour
    {
        [SerializeField] private UILabel _currentHealth;
        [SerializeField] private UILabel _nextHealth;
        [SerializeField] private UILabel _currentAmmo;
        [SerializeField] private UILabel _nextAmmo;
        [SerializeField] private UILabel _currentRadius;
        [SerializeField] private UILabel _nextRadius;

        /// <summary>
        /// Radius comes from StarbaseConfig by level alone, so the branch does not change it.
        /// </summary>
        public void Init(IReadonlyStarbaseModel starbase, EntityType branch)
        {
            _currentHealth.text = starbase.HealthLimit.ToString();
            _nextHealth.text = GetNextLevelHp(starbase, branch).ToString();
            _currentAmmo.text = starbase.WeaponLimit.ToString();
            _nextAmmo.text = GetNextLevelAmmo(starbase, branch).ToString();
            _currentRadius.text = StarbaseConfig.Instance.GetRadarRadius(starbase.Level).ToString();
            _nextRadius.text = StarbaseConfig.Instance.GetRadarRadius(starbase.Level + 1).ToString();
        }

        public static int GetNextLevelAmmo(IReadonlyStarbaseModel starbase, EntityType branch)
        {
            return NextLevelValue(starbase, branch, starbase.WeaponLimit, StarBaseInfo.WeaponLimitKey);
        }

        public static int GetNextLevelHp(IReadonlyStarbaseModel starbase, EntityType branch)
        {
            return NextLevelValue(starbase, branch, starbase.HealthLimit, StarBaseInfo.HealthLimitKey);
        }

        /// <summary>
        /// Swaps the current building level's buff share for the branch's next-level share, keeping
        /// buffs from other sources. For example, health 1500 with 1000 from level buffs and 1300
        /// from the branch's next level gives 1500 - 1000 + 1300 = 1800. When the next level is
        /// past the branch's MaxLevel, its share is 0.
        /// </summary>
        private static int NextLevelValue(IReadonlyStarbaseModel starbase, EntityType branch, int current, string key)
        {
            int fromCurrentLevel = StarbaseStatisticView.LimitFromLevelBuffs(starbase, starbase.BuildingType, starbase.Level, key);
            int fromNextLevel = StarbaseStatisticView.LimitFromLevelBuffs(starbase, branch, starbase.Level + 1, key);
            return current - fromCurrentLevel + fromNextLevel;
        }
    }
}
