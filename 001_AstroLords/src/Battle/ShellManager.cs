/*
 * The shells in flight, by id. Init takes the shells already flying when the battle data
 * arrives (each like the "shell" of a shell create event, with "time" as its creation server
 * time); Update moves the ones that move; DestroyShell ends one.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

namespace Battle
{
    public class ShellManager
    {
        /// <summary>
        /// Shells are keyed by their Id, and AddShell keeps at most one shell per id.
        /// </summary>
        private readonly Dictionary<int, Shell> _shells = new Dictionary<int, Shell>();

        public void Init(ArrayList shellsData)
        {
            if (shellsData == null)
            {
                return;
            }
            // Each entry is cast to CommandData, so an entry of another type throws here. Null
            // entries are skipped below.
            foreach (CommandData shellData in shellsData)
            {
                if (shellData == null)
                {
                    continue;
                }
                int ownerId = shellData.GetInt("ownerId", -1);
                EntityType type = (EntityType)shellData.GetInt("shellType", (int)EntityType.None);
                // A missing "time" counts as the current tick. For example, a shell without it
                // read at ServerTick 5000 gets creation time 5000.
                long creationTime = shellData.GetLong("time", AppGlobalVariables.ServerTick);
                Shell shell = ShellConfig.CreateShell(shellData, creationTime, type, ownerId);
                // Shells that ShellConfig cannot make, and single-use shells, are not tracked.
                if (shell == null || shell.IsSingleUse)
                {
                    continue;
                }
                shell.Init(0, ownerId);
                AddShell(shell);
            }
        }

        public void AddShell(Shell shell)
        {
            if (shell == null)
            {
                return;
            }
            Shell existing;
            // A different shell already under the same id is destroyed without explosion and then
            // replaced. Adding the same shell again only rewrites its entry.
            if (_shells.TryGetValue(shell.Id, out existing) && existing != shell)
            {
                existing.Destroy(false);
            }
            _shells[shell.Id] = shell;
        }

        public Shell GetShell(int shellId, bool showWarning = true)
        {
            Shell shell;
            if (!_shells.TryGetValue(shellId, out shell))
            {
                if (showWarning)
                {
                    Debug.LogWarning("cannot find shell with id: " + shellId);
                }
                return null;
            }
            return shell;
        }

        public void DestroyShell(int shellId, bool explode)
        {
            Shell shell;
            if (!_shells.TryGetValue(shellId, out shell))
            {
                return;
            }
            // The entry is removed before Destroy, so the table no longer holds the shell whatever
            // Destroy does. An unknown id is ignored.
            _shells.Remove(shellId);
            shell.Destroy(explode);
        }

        public void DestroyAllShells()
        {
            // The shells are copied and the table is cleared first, so destroying them cannot
            // change the dictionary while it is being enumerated.
            List<Shell> shells = new List<Shell>(_shells.Values);
            _shells.Clear();
            foreach (Shell shell in shells)
            {
                shell.Destroy(false);
            }
        }

        public void Update(long battleTime)
        {
            if (_shells.Count == 0)
            {
                return;
            }
            // Iterates over a copy, so an update that adds or destroys shells does not break the
            // loop. Only shells implementing IUpdatable are moved.
            foreach (Shell shell in new List<Shell>(_shells.Values))
            {
                IUpdatable updatable = shell as IUpdatable;
                if (updatable != null)
                {
                    updatable.Update(battleTime);
                }
            }
        }
    }
}
