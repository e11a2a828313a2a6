/*
 * Builds a shell from the server command and puts it into play. The constructor creates the shell
 * object through ShellConfig from its data, creation time, type and owner. Execute derives the
 * rounds left in the shot, charges the owner's weapon and shows the usage message. It then turns
 * drone owners to face the shell and registers reusable shells with the shell manager.
 * OnShellCreate is raised here and also through OnShipMove and OnShieldRestored, which the move
 * and shield reload events call.
 */
using System;
using Battle;
using Astrolords.Datatypes;
using Battle.TrajectoryMath;
using Battle.Weapons;
using UnityEngine;

namespace Battle.BattleEvents
{
    public class EventShellCreate : BattleEvent
    {
        protected readonly int ShipId;
        protected readonly int ShellId;
        protected readonly EntityType ShellType = EntityType.None;
        private readonly Shell _shell;
        private readonly bool _isMainShell;
        
        public EventShellCreate(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            var shellData = data.GetCommandData("shell");
            ShipId = shellData.GetInt("ownerId");
            ShellType = (EntityType)shellData.GetInt("shellType");
            // A missing "isMain" flag counts as main, so weapon charging and messages happen
            // unless the server marks the shell secondary.
            if (shellData.ContainsKey("isMain"))
            {
                _isMainShell = shellData.GetBool("isMain");
            }
            else
            {
                _isMainShell = true;
            }
            _shell = ShellConfig.CreateShell(shellData, CreationServerTime, ShellType, ShipId);

            if (_shell == null)
            {
                return;
            }
        }

        public static event Action<EntityType> OnShellCreate;

        public static void OnShipMove()
        {
            if (OnShellCreate != null) OnShellCreate(EntityType.Move);
        }

        public static void OnShieldRestored()
        {
            if (OnShellCreate != null) OnShellCreate(EntityType.Shield);
        }

        public override void Execute()
        {
            if (_shell == null)
            {
                return;
            }
            var shooter = BattleInstance.Instance.shipManager.GetShip(ShipId, false);
            int bulletsLeft;
            // A shooter no longer in the scene still gets its shell started, with no rounds left
            // and no weapon charges.
            if (shooter == null)
            {
                bulletsLeft = 0;
            }
            else
            {
                Weapon weapon = shooter.WeaponManager.GetWeapon(ShellType);
                if (weapon == null)
                {
                    bulletsLeft = 0;
                }
                else
                {
                    // Example: a weapon firing 3 rounds per shot leaves 2 rounds after this one.
                    bulletsLeft = weapon.RoundsPerShot - 1;
                }

                if (weapon != null)
                {
                    if (weapon.Type == EntityType.ShipPortalShell)
                    {
                        shooter.OnPortalWeaponUsedPart1(weapon.Id);
                    }
                    else if (_isMainShell)
                    {
                        // Energy and cooldown are charged now unless ShellConfig defers them to
                        // when an effect is added; ammo follows its own flag the same way.
                        bool energyReduced = !ShellConfig.SubtractEnergyCooldownOnAddEffect(weapon.Type); 
                        shooter.OnWeaponUsed(weapon.Id, energyReduced, ! ShellConfig.SubtractAmmoOnAddEffect(weapon.Type), energyReduced);
                    }
                }
                if (_isMainShell)
                {
                    BattleMessages.Instance.ShowWeaponUsageMessageIfNeeded(shooter.UserNameOfShip, ShellType);
                }
            }
            _shell.Init(bulletsLeft, ShipId);
            if (shooter != null && ShipBase.IsDrone(shooter.Type))
            {
                shooter.View.RotateShip(Mathf.Rad2Deg * Mathf.Atan2(_shell.Direction.y, _shell.Direction.x));
            }
            if (OnShellCreate != null) OnShellCreate(ShellType);

            // A single-use shell is never added to the shell manager, so it must not be updatable;
            // this check throws only after Init and the event have run.
            if (_shell.IsSingleUse && _shell is IUpdatable)
            {
                throw new InvalidOperationException("Shell cannot be IUpdatable while single-use");
            }

            if (!_shell.IsSingleUse)
            {
                BattleInstance.Instance.shellManager.AddShell(_shell);
            }
        }
    }
}
