/*
 * Puts a status effect on a ship: {"shipId": n, "effectType": EffectType, "endTime": server ms,
 * "initiatorShipId": n (optional, the ship itself otherwise), "shellType": EntityType (optional),
 * "isMain": bool (optional, true)}. An effect of the same kind already on the ship is replaced.
 * Weapons whose costs ShellConfig defers to this moment are charged to the initiator here.
 * CreateEffect makes the effect object of a kind.
 */
using Astrolords.Datatypes;
using Battle.Effects;
using Battle.Weapons;

namespace Battle.BattleEvents
{
    public class EventAddEffect : BattleEvent
    {
        private readonly long _shipId;
        private readonly long _initiatorShipId;
        private readonly EffectType _effectType;
        private readonly long _endTime;
        private readonly EntityType _shellType;
        private readonly bool _isMainShell;

        public EventAddEffect(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _shipId = data.GetLong("shipId");
            // Without "initiatorShipId", the target ship is also the one that pays for the weapon.
            _initiatorShipId = data.GetLong("initiatorShipId", _shipId);
            // A missing kind becomes Error, which CreateEffect has no class for, so Execute logs a
            // warning and changes nothing.
            _effectType = (EffectType)data.GetInt("effectType", (int)EffectType.Error);
            // Without "endTime", the effect's end is the event's own time.
            _endTime = data.GetLong("endTime", battleServerTime);
            // None here turns off the cost charging in ChargeDeferredCosts.
            _shellType = (EntityType)data.GetInt("shellType", (int)EntityType.None);
            _isMainShell = data.GetBool("isMain", true);
        }

        public override void Execute()
        {
            // Nothing is done when no battle or ship manager exists.
            if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
            {
                return;
            }

            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, true);
            if (ship == null)
            {
                return;
            }

            // When the ship is gone or the kind has no class, the method returns before
            // ChargeDeferredCosts, so no cost is charged either.
            EffectOnShip effect = CreateEffect(ship, _effectType, _endTime);
            if (effect == null)
            {
                return;
            }

            // Every kind but Invisibility first removes an effect of the same kind, so a new
            // Blindness replaces the old one and its end time; an Invisibility is added without
            // that removal.
            if (!(effect is Invisibility))
            {
                ship.RemoveEffect(_effectType);
            }
            ship.AddEffect(effect);

            ChargeDeferredCosts();
        }

        private void ChargeDeferredCosts()
        {
            // Only the main shell of a known type is charged; with "isMain" false or no
            // "shellType", nothing is taken.
            if (!_isMainShell || _shellType == EntityType.None)
            {
                return;
            }

            // ShellConfig says per shell type whether energy with cooldown, ammo, or both are
            // taken at this moment; with neither, the initiator is not even looked up.
            bool energyAndCooldown = ShellConfig.SubtractEnergyCooldownOnAddEffect(_shellType);
            bool ammo = ShellConfig.SubtractAmmoOnAddEffect(_shellType);
            if (!energyAndCooldown && !ammo)
            {
                return;
            }

            // An initiator that is no longer found pays nothing.
            ShipBase initiator = BattleInstance.Instance.shipManager.GetShip(_initiatorShipId, false);
            if (initiator == null)
            {
                return;
            }

            Weapon weapon = initiator.WeaponManager.GetWeapon(_shellType);
            if (weapon != null)
            {
                // The energy-and-cooldown flag fills both the first and third flag arguments: a
                // type charged for energy but not ammo gives OnWeaponUsed(id, true, false, true).
                initiator.OnWeaponUsed(weapon.Id, energyAndCooldown, ammo, energyAndCooldown);
            }
        }

        /// <summary>
        /// Returns null for any kind without a case, Error included, so callers must check;
        /// ImmortalityAfterJoin maps to StartInvulnerabilityEffect and Dispel to DispelEffect.
        /// </summary>
        public static EffectOnShip CreateEffect(ShipBase ship, EffectType effectType, long endTime)
        {
            switch (effectType)
            {
                case EffectType.Blindness:
                    return new Blindness(ship, endTime);
                case EffectType.Disability:
                    return new Disability(ship, endTime);
                case EffectType.Invisibility:
                    return new Invisibility(ship, endTime);
                case EffectType.Invulnerability:
                    return new Invulnerability(ship, endTime);
                case EffectType.AnotherDimension:
                    return new AnotherDimension(ship, endTime);
                case EffectType.UnlimEnergy:
                    return new UnlimEnergy(ship, endTime);
                case EffectType.InvulnerabilityToEffects:
                    return new InvulnerabilityToEffects(ship, endTime);
                case EffectType.Dispel:
                    return new DispelEffect(ship, endTime);
                case EffectType.Retreat:
                    return new RetreatEffect(ship, endTime);
                case EffectType.Bog:
                    return new BogEffect(ship, endTime);
                case EffectType.ImmortalityAfterJoin:
                    return new StartInvulnerabilityEffect(ship, endTime);
                default:
                    UnityEngine.Debug.LogWarning("No effect class for " + effectType);
                    return null;
            }
        }
    }
}
