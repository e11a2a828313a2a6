/*
 * Replaces the flight path of an existing shell. The constructor builds a new trajectory from the
 * command's trajectory data, anchored at the creation server time, and Execute gives it to the
 * shell found by id.
 */
using Battle;
using Battle.Weapons;
using Battle.TrajectoryMath;
using Battle.BattleEvents;
using UnityEngine;
using Astrolords.Datatypes;

namespace Battle.BattleEvents
{
    public class EventShellUpdate : BattleEvent
    {
        private readonly int _shellId;
        private readonly Trajectory _newTrajectory;

        public EventShellUpdate(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _shellId = data.GetInt("shellId");
            _newTrajectory = Trajectory.CreateTrajectory(data.GetCommandData("trajectory"), CreationServerTime, null);
        }

        public override void Execute()
        {
            // A trajectory that could not be built is logged as a warning; an unknown shell id is
            // skipped silently.
            if (_newTrajectory == null)
            {
                Debug.LogWarning("new trajectory is null");
                return;
            }
            
            Shell shell = BattleInstance.Instance.shellManager.GetShell(_shellId, true);
            
            if (shell == null)
            {
                return;
            }
            
            shell.SetNewTrajectory(_newTrajectory);
        }
    }
}
