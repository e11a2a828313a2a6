/*
 * Battle rules per shell type: how a weapon is aimed (GetTrajectorySettingsType), its category
 * and sector from the weapons config, the colour of a sector, which shells launch which drones,
 * extra conditions for shooting, which weapons are charged only when their effect lands, and
 * which Shell class the server's shell data becomes (CreateShell).
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using UnityEngine;

namespace Battle.Weapons
{
    public static class ShellConfig
    {
        /// <summary>
        /// How a shot is aimed: not at all (a tap), in a straight line, along a ballistic flight by
        /// dragging, or along a ballistic flight through a clicked point.
        /// </summary>
        public enum ShootTrajectorySettingsType
        {
            None,
            Straight,
            Ballistic,
            PARABOLA
        }

        public static WeaponCategory GetWeaponCategory(EntityType shellType)
        {
            WeaponConfigInfo config = WeaponConfigInfo.GetWeaponConfig(shellType);
            return config != null ? config.category : WeaponCategory.NONE;
        }

        public static WeaponSector GetShellSector(EntityType shellType)
        {
            WeaponConfigInfo config = WeaponConfigInfo.GetWeaponConfig(shellType);
            return config != null ? (WeaponSector)config.sector : WeaponSector.Undefined;
        }

        public static Color GetWeaponSectorColor(WeaponSector sector)
        {
            switch (sector)
            {
                case WeaponSector.Level1:
                    return new Color(0.2f, 0.9f, 0.2f);
                case WeaponSector.Level2:
                    return new Color(0.2f, 0.6f, 1f);
                case WeaponSector.Level3:
                    return new Color(0.7f, 0.3f, 1f);
                case WeaponSector.Unique:
                    return new Color(1f, 0.6f, 0.1f);
                default:
                    return Color.white;
            }
        }

        public static ShootTrajectorySettingsType GetTrajectorySettingsType(EntityType shellType)
        {
            if (shellType == EntityType.Move)
            {
                return ShootTrajectorySettingsType.Straight;
            }
            if (IsDroneShell(shellType))
            {
                return ShootTrajectorySettingsType.None;
            }
            switch (GetWeaponCategory(shellType))
            {
                case WeaponCategory.ROCKETS:
                    return ShootTrajectorySettingsType.Ballistic;
                case WeaponCategory.LASERS:
                    return ShootTrajectorySettingsType.Straight;
                case WeaponCategory.CONSTRUCTIONS:
                    return ShootTrajectorySettingsType.PARABOLA;
                default:
                    return ShootTrajectorySettingsType.None;
            }
        }

        /// <summary>
        /// Whether a shot needs an angle and a power, given by dragging, rather than a tap.
        /// </summary>
        public static bool WeaponShootingIsDraggable(EntityType shellType)
        {
            return GetTrajectorySettingsType(shellType) != ShootTrajectorySettingsType.None;
        }

        public static bool IsDroneShell(EntityType shellType)
        {
            return GetShellsDrone(shellType) != ShipType.NONE;
        }

        public static ShipType GetShellsDrone(EntityType droneShell)
        {
            switch (droneShell)
            {
                case EntityType.CrazyDroneShell:
                    return ShipType.CRAZY_DRONE;
                case EntityType.HealingDroneShell:
                    return ShipType.HEALING_DRONE;
                case EntityType.HealingShieldDroneShell:
                    return ShipType.SHIELD_HEALING_DRONE;
                case EntityType.DamageShieldDroneShell:
                    return ShipType.SHIELD_DAMAGE_DRONE;
                case EntityType.MomentalLaserDroneShell:
                    return ShipType.MOMENTAL_LASER_DRONE;
                case EntityType.WormLaserDroneShell:
                    return ShipType.WORM_LASER_DRONE;
                case EntityType.HealthDamageLaserDroneShell:
                    return ShipType.HEALTH_DAMAGE_LASER_DRONE;
                default:
                    return ShipType.NONE;
            }
        }

        public static EntityType GetDronesParentShell(ShipType drone)
        {
            switch (drone)
            {
                case ShipType.CRAZY_DRONE:
                    return EntityType.CrazyDroneShell;
                case ShipType.HEALING_DRONE:
                    return EntityType.HealingDroneShell;
                case ShipType.SHIELD_HEALING_DRONE:
                    return EntityType.HealingShieldDroneShell;
                case ShipType.SHIELD_DAMAGE_DRONE:
                    return EntityType.DamageShieldDroneShell;
                case ShipType.MOMENTAL_LASER_DRONE:
                    return EntityType.MomentalLaserDroneShell;
                case ShipType.WORM_LASER_DRONE:
                    return EntityType.WormLaserDroneShell;
                case ShipType.HEALTH_DAMAGE_LASER_DRONE:
                    return EntityType.HealthDamageLaserDroneShell;
                default:
                    return EntityType.None;
            }
        }

        /// <summary>
        /// Conditions beyond energy, cooldown and ammo: the drone limit, and no second portal while
        /// a teleport is under way.
        /// </summary>
        public static bool CanUseWeaponBySpecialConditions(ShipBase ship, EntityType shellType)
        {
            if (ship == null)
            {
                return false;
            }
            if (IsDroneShell(shellType))
            {
                return ship.CanShootDrone(shellType);
            }
            if (shellType == EntityType.ShipPortalShell)
            {
                return !ship.TeleportUsingInProgress;
            }
            return true;
        }

        private static bool IsChargedOnAddEffect(EntityType shellType)
        {
            return shellType == EntityType.InvisibilityWeapon
                || shellType == EntityType.UnlimitedEnergyShell
                || shellType == EntityType.UnlimitedHealthShell;
        }

        /// <summary>
        /// Energy and cooldown of these weapons are taken when their status effect is added.
        /// </summary>
        public static bool SubtractEnergyCooldownOnAddEffect(EntityType shellType)
        {
            return IsChargedOnAddEffect(shellType);
        }

        /// <summary>
        /// Ammo of these weapons is taken when their status effect is added.
        /// </summary>
        public static bool SubtractAmmoOnAddEffect(EntityType shellType)
        {
            return IsChargedOnAddEffect(shellType);
        }

        /// <summary>
        /// The shell the data describes, or null for shots that are not shells (moves and shields
        /// come as their own events).
        /// </summary>
        public static Shell CreateShell(CommandData shellData, long creationServerTime, EntityType shellType, int ownerShipId)
        {
            switch (shellType)
            {
                case EntityType.Move:
                case EntityType.Shield:
                case EntityType.None:
                    return null;
                case EntityType.MomentalLaser:
                case EntityType.BlinkLaser:
                case EntityType.MomentalHealer:
                case EntityType.MachieneGunLaserShell:
                case EntityType.DeathRay:
                    return new LaserShell(shellData, creationServerTime, shellType, ownerShipId);
                case EntityType.WormLaser:
                case EntityType.HighDensityBeam:
                case EntityType.PenetrateWormShell:
                case EntityType.Healer:
                case EntityType.HealthLaser:
                    return new SlowLaserShell(shellData, creationServerTime, shellType, ownerShipId);
                case EntityType.Barrier:
                case EntityType.DefenceField:
                    return new ConstructionShell(shellData, creationServerTime, shellType, ownerShipId);
                case EntityType.Immobilizer:
                    return new ImmobilizerShell(shellData, creationServerTime, shellType, ownerShipId);
                case EntityType.BlackHole:
                    return new BlackHoleShell(shellData, creationServerTime, shellType, ownerShipId);
                case EntityType.MineField:
                    return new MineShell(shellData, creationServerTime, shellType, ownerShipId);
                case EntityType.Bomber:
                case EntityType.Fighter:
                    return new SquadronShell(shellData, creationServerTime, shellType, ownerShipId);
                case EntityType.Disspell:
                case EntityType.InvisibilityWeapon:
                case EntityType.UnlimitedHealthShell:
                case EntityType.UnlimitedEnergyShell:
                    return new InstantShell(shellData, creationServerTime, shellType, ownerShipId);
                default:
                    if (IsDroneShell(shellType))
                    {
                        return new InstantShell(shellData, creationServerTime, shellType, ownerShipId);
                    }
                    return new RegularShell(shellData, creationServerTime, shellType, ownerShipId);
            }
        }
    }
}
