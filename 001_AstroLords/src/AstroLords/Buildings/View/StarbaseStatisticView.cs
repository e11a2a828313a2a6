/*
 * The starbase's figures in its popup: health, shells, cannons and radars. The health and shell
 * limits the starbase building itself gives are its level's buffs alone.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Player;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class StarbaseStatisticView : MonoBehaviour
    {
        [SerializeField] private UILabel _health;
        [SerializeField] private UILabel _shells;
        [SerializeField] private UILabel _cannons;
        [SerializeField] private UILabel _radars;
        [SerializeField] private UILabel _radarRadius;

        public void Init(IReadonlyStarbaseModel starbase)
        {
            _health.text = starbase.HealthLimit.ToString();
            _shells.text = string.Format("{0}/{1}", starbase.ShellsCount, starbase.WeaponLimit);
            _cannons.text = string.Format("{0}/{1}", starbase.WorkingCannonsCount, starbase.ExistingCannonsCount);
            _radars.text = string.Format("{0}/{1}", starbase.WorkingRadarsCount, starbase.ExistingRadarsCount);
            _radarRadius.text = starbase.RadarRadius.ToString();
        }

        /// <summary>
        /// The health and shell limits that the shown base's starbase building gives at its level.
        /// </summary>
        public static void GetStarbaseInitialParamsWithBuildingBuffs(out int health, out int weapons)
        {
            IReadonlyStarbaseModel starbase = BaseView2.ShownBase.Starbase;
            health = LimitFromLevelBuffs(starbase, starbase.BuildingType, starbase.Level, Domain.Hangar.Starbase.StarBaseInfo.HealthLimitKey);
            weapons = LimitFromLevelBuffs(starbase, starbase.BuildingType, starbase.Level, Domain.Hangar.Starbase.StarBaseInfo.WeaponLimitKey);
        }

        /// <summary>
        /// The value under the key that the buffs of a starbase building of the type at the level
        /// give, with no other buffs.
        /// </summary>
        public static int LimitFromLevelBuffs(IReadonlyStarbaseModel starbase, EntityType type, int level, string key)
        {
            BuildingConfig config = BuildingConfig.GetBuildingConfig(type);
            if (config == null || level <= 0 || level > config.MaxLevel)
            {
                return 0;
            }
            var buffs = new List<Buff>();
            foreach (BuffConfig buffConfig in config.GetLevelConfig(level).GetBuffConfigsCopy())
            {
                buffs.Add(BuildingModel.SolveMacrosForBuilding(starbase.PlayerId, starbase.BaseId, starbase.Id, type, buffConfig));
            }
            var predicates = new PredicatesCollection().AddBaseId(starbase.BaseId).AddLordId(starbase.BaseId)
                .AddLordType(type).AddShipType(ShipType.STARBASE);
            var buffable = new BuffableInt(0, key, starbase.PlayerId, predicates);
            buffable.SetUseOnlyCustomBuffs(true);
            buffable.AddCustomBuffs(buffs);
            int value = buffable.Value;
            buffable.Destroy();
            return value;
        }
    }
}
