/*
 * A subspace portal: a ship leaves the battle through PortalStart -> PortalEnd or comes out of
 * it. Create places one from the start to the end server time; it returns to the pool then.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace Battle
{
    public class SubspaceView : PoolItemByName
    {
        public Transform PortalStart;
        public Transform PortalEnd;

        private long _endTime;

        public long StartTime { get; private set; }

        /// <summary>
        /// True when ships come out of the portal, false when they go into it.
        /// </summary>
        public bool IsExit { get; private set; }

        public static SubspaceView Create(long startTime, long endTime, Vector3 position, bool isExit)
        {
            SubspaceView view = BattleResourceContainer.Instance.CreateSubspaceInstance();
            view.StartTime = startTime;
            view._endTime = endTime;
            view.IsExit = isExit;
            view.transform.position = position;
            return view;
        }

        private void Update()
        {
            if (!IsInPool && AppGlobalVariables.ServerTick >= _endTime)
            {
                Pool.Instance.Push(this);
            }
        }
    }
}
