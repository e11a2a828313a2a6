/*
 * Holds starbase data read from server data: the points, consumption and price of a repair, plus
 * defence statistics. StarBaseStatistics owns two buffable limits, one for health and one for
 * weapons. It replaces them through SetBuffables and releases them through Destroy, and both calls
 * destroy the objects it held before.
 */
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Domain.Hangar.Starbase
{
    public class EquipmentRepairRequirementInfo
    {
        public readonly long points;
        public readonly int energy;
        public readonly int workers;
        public readonly int credits;
        public readonly int minerals;

        public EquipmentRepairRequirementInfo(CommandData data)
        {
            points = data.GetLong("points");

            // Energy and workers come from the nested "consumption" entry; credits and minerals
            // come from "countables" inside "price".
            CommandData consumptionData = data.GetCommandData("consumption");
            energy = consumptionData.GetInt("energy");
            workers = consumptionData.GetInt("workers");

            CommandData priceData = data.GetCommandData("price");
            CommandData countablesData = priceData.GetCommandData("countables");
            credits = countablesData.GetInt("CREDITS");
            minerals = countablesData.GetInt("MINERALS");
        }
    }

    public class StarBaseStatistics
    {
        private BuffableInt _healthLimit;

        private BuffableInt _weaponLimit;

        public StarBaseStatistics()
        {
            // Both limits start at base 0 for the current player, so PlayerModel.CurrPlayer must
            // exist when this object is built.
            _healthLimit = new BuffableInt(0, string.Empty, PlayerModel.CurrPlayer.Id, new PredicatesCollection());
            _weaponLimit = new BuffableInt(0, string.Empty, PlayerModel.CurrPlayer.Id, new PredicatesCollection());
        }

        public virtual int radarLimit { get; set; }

        public virtual int cannonLimit { get; set; }

        public virtual int radarRadius { get; set; }

        public virtual int repairedRadarsCount { get; set; }

        public virtual int repairedCannonsCount { get; set; }

        public virtual int weaponLimit { get { return _weaponLimit.Value; } }

        public virtual int healthLimit { get { return _healthLimit.Value; } }

        public virtual int currentHealth { get; set; }

        public void SetBuffables(BuffableInt healthLimit, BuffableInt weaponLimit)
        {
            // This object owns its buffables, so the current ones are destroyed before being
            // replaced. It owns the new ones from then on, and a later call here or to Destroy
            // destroys them.
            this.DestroyBuffables();

            _healthLimit = healthLimit;
            _weaponLimit = weaponLimit;
        }

        public void Destroy()
        {
            this.DestroyBuffables();
        }

        private void DestroyBuffables()
        {
            if (_weaponLimit != null)
            {
                _weaponLimit.Destroy();
            }
            if(_healthLimit != null)
            {
                _healthLimit.Destroy();
            }
        }
    }
}
