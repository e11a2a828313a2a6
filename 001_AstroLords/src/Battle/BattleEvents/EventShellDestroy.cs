/*
 * Ends a shell's flight and optionally detonates it. The constructor reads the shell id, the
 * explode flag, an optional deploy time and radius (each -1 when absent) and one or more
 * epicenters. Execute looks the shell up and hands deploy parameters to immobilizer, bog and black
 * hole shells. It finishes a portal teleport for the shooter and snaps the shell to the first
 * epicenter along its current heading. It then destroys the shell through the shell manager and
 * raises OnShellExploded for explosions.
 */
using System;
using Astrolords.Datatypes;
using System.Collections.Generic;
using UnityEngine;
using Battle;
using Battle.TrajectoryMath;
using Battle.Weapons;

namespace Battle.BattleEvents
{
    public class EventShellDestroy : BattleEvent
    {
        [CommandDeserializable("shellId")]
        private int _shellId;
        [CommandDeserializable("explode")]
        private bool _explode;
        private List<Vector2> _epicenters;
        private long _deployTime = -1;
        private int _deployRadius = -1;

        public EventShellDestroy(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
            if (data.ContainsKey("deployTime"))
            {
                _deployTime = data.GetLong("deployTime");
            }
            if (data.ContainsKey("deployRadius"))
            {
                _deployRadius = data.GetInt("deployRadius");
            }
            
            _epicenters = new List<Vector2>();
            // A single "epicenter" key wins; otherwise "epicenters" is read as an array of x/y
            // objects, and Execute reads entry 0 in either case.
            if (data.ContainsKey("epicenter"))
            {
                _epicenters.Add(data.GetVector2("epicenter"));
            }
            else
            {
                var epicenters = data.GetArray("epicenters");

                foreach (CommandData epicenter in epicenters)
                {
                    _epicenters.Add(new Vector2(epicenter.GetFloat("x"), epicenter.GetFloat("y")));   
                }
            }
        }

        public static event Action<EntityType> OnShellExploded;

        public override void Execute()
        {
            Shell shell = BattleInstance.Instance.shellManager.GetShell(_shellId, true);
            if (shell == null)
            {
                return;
            }

            ShipBase shooter = BattleInstance.Instance.shipManager.GetShip(shell.ShooterShipId, false);

            if (shell is ImmobilizerShell)
            {
                (shell as ImmobilizerShell).SetDeployParams(_deployRadius);
            }

            if (shell is BogShell)
            {
                (shell as BogShell).SetDeployParams(_deployRadius, _deployTime);
            }

            if (shell is BlackHoleShell)
            {
                // Without a shooter in the scene, the black hole gets the Error team value.
                var curTeam = Assets.Scripts.AstroLords.Config.AppGlobalConstants.UserTeam.Error;
                if (shooter != null)
                {
                    curTeam = shooter.UserTeam;    
                }
                (shell as BlackHoleShell).SetDeployParams(_deployRadius, _deployTime, _epicenters, curTeam);
            }

            // This second portal step runs only while the shooter is present; the first step runs
            // in the shell create event.
            if (shell.ShellType == EntityType.ShipPortalShell && shooter != null)
            {
                shooter.OnTeleportWeaponUsedPart2();
            }
            
            Vector2 shellDirection;
            // Shells without a trajectory are aligned to the positive x axis.
            if (shell.ShellTrajectory != null)
            {
                shellDirection = shell.ShellTrajectory.GetDerivativeAtServerTime();
            }
            else
            {
                shellDirection = Vector2.right;
            }
            
            shell.UpdatePosition(_epicenters[0], shellDirection); // хотим, чтобы при взрыве фугаска была точно в центре взрыва

            BattleInstance.Instance.shellManager.DestroyShell(_shellId, _explode);

            // Shells removed without exploding raise no event.
            if (OnShellExploded != null && _explode)
            {
                OnShellExploded(shell.ShellType);
            }
        }
    }
}
