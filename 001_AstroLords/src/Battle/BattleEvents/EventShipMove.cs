/*
 * Moves a ship along a trajectory sent by the server. The constructor fills ship id, device id and
 * angle by attribute, builds the trajectory from the creation server time, and defaults the main
 * flag to true. For a known ship, Execute charges the move when this is the main command and
 * starts the move. It then raises the shared shell created event with the Move type and hides the
 * trajectory preview for the player's own ship.
 */
using System;
using Battle;
using Astrolords.Datatypes;
using Battle.TrajectoryMath;
using Battle.Weapons;

namespace Battle.BattleEvents
{
    public class EventShipMove : BattleEvent
    {
        [CommandDeserializable("shipId")] private readonly int _shipId;
        [CommandDeserializable("deviceId")] protected readonly int _deviceId;
        private readonly Trajectory _trajectory;
        private readonly bool _isMainShell;

        [CommandDeserializable("angle")] private readonly int _angle;

        public EventShipMove(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
            _trajectory = Trajectory.CreateTrajectory(data.GetCommandData("trajectory"), CreationServerTime, null);
            if (data.ContainsKey("isMain"))
            {
                _isMainShell = data.GetBool("isMain");
            }
            else
            {
                _isMainShell = true;
            }
        }

        public override void Execute()
        {

            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, false);
            if (ship == null)
            {
                return;
            }
            // A destroyed ship neither moves nor pays for the move, but the move event and preview
            // hiding still run.
            if (ship != null && !ship.IsDestroyed)
            {
                if (_isMainShell)
                {
                    ship.OnWeaponUsed(EntityType.Move);
                }
                ship.Move(_trajectory, _angle);
            }

            EventShellCreate.OnShipMove();

            
            if (ship.IsCurrent)
            {
                ShellTrajectoryPreview.Hide();
            }

            if (BattleRepeatController.ReplayIsPlaying)
                return;

        }

        public override string ToString()
        {
            return String.Format("EventShipMove: shipId {0}", _shipId);
        }

        public override void ImmediateExecute()
        {
        }
    }
}
