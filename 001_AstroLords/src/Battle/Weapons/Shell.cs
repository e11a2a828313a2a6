/*
 * One shell in flight, built from the server's shell data by ShellConfig.CreateShell: {"id": n,
 * "ownerId": n, "shellType": EntityType, "trajectory": {...} (optional), "position": {x, y}
 * (optional)}. Its trajectory is timed from the creation server time. Init starts it once the
 * shooter is known; single-use shells are not kept by the shell manager, the others are until
 * Destroy.
 */
using Astrolords.Datatypes;
using Battle.TrajectoryMath;
using UnityEngine;

namespace Battle.Weapons
{
    public abstract class Shell
    {
        private Vector2 _direction = Vector2.right;

        protected Shell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
        {
            Id = data.GetInt("id", -1);
            ShellType = shellType;
            ShooterShipId = shooterShipId;
            CreationServerTime = creationServerTime;

            CommandData trajectoryData = data.GetCommandDataOrNull("trajectory");
            if (trajectoryData != null)
            {
                ShellTrajectory = Trajectory.CreateTrajectory(trajectoryData, creationServerTime, null);
            }

            if (data.ContainsKey("position"))
            {
                Position = data.GetVector2("position");
            }
            else if (ShellTrajectory != null)
            {
                Position = ShellTrajectory.GetAtServerTime();
            }

            StaticTrajectory staticTrajectory = ShellTrajectory as StaticTrajectory;
            if (staticTrajectory != null)
            {
                staticTrajectory.Position = Position;
            }
        }

        public int Id { get; private set; }

        public EntityType ShellType { get; private set; }

        public int ShooterShipId { get; private set; }

        public long CreationServerTime { get; private set; }

        public Trajectory ShellTrajectory { get; private set; }

        /// <summary>
        /// Rounds of the same shot still to come after this shell.
        /// </summary>
        public int BulletsLeft { get; private set; }

        public Vector2 Position { get; protected set; }

        public virtual bool IsSingleUse
        {
            get { return false; }
        }

        /// <summary>
        /// Unit vector of the flight direction: along the trajectory when there is one.
        /// </summary>
        public Vector2 Direction
        {
            get
            {
                if (ShellTrajectory != null)
                {
                    Vector2 derivative = ShellTrajectory.GetDerivativeAtServerTime();
                    if (derivative.sqrMagnitude > 0.000001f)
                    {
                        return derivative.normalized;
                    }
                }
                return _direction;
            }
        }

        protected static BattleResourceContainer Resources
        {
            get { return BattleResourceContainer.Instance; }
        }

        public virtual void Init(int bulletsLeft, int shooterShipId)
        {
            BulletsLeft = bulletsLeft;
            ShooterShipId = shooterShipId;
        }

        public virtual void SetNewTrajectory(Trajectory trajectory)
        {
            ShellTrajectory = trajectory;
        }

        public virtual void UpdatePosition(Vector2 position, Vector2 direction)
        {
            Position = position;
            if (direction.sqrMagnitude > 0.000001f)
            {
                _direction = direction.normalized;
            }
        }

        /// <summary>
        /// Ends the shell; explode shows its explosion where it is.
        /// </summary>
        public virtual void Destroy(bool explode)
        {
        }

        public override string ToString()
        {
            return string.Format("{0}: id {1}, type {2}, shooter {3}", GetType().Name, Id, ShellType, ShooterShipId);
        }
    }
}
