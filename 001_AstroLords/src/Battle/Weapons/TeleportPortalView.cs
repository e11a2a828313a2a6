/*
 * Spawns a timed teleport portal effect that has a client-made id and faces +x.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.Weapons
{
    public class TeleportPortalView : DurableConstructionView
    {
        public static void Create(Vector3 pos, long endTime)
        {
            // The view comes from the resource container, is given an end time, then is registered
            // so its updates can expire it.
            TeleportPortalView teleportPortal = BattleResourceContainer.Instance.CreateTeleportPortalView();
            teleportPortal.InitDurableConstructionView(GetNextIdOnClient(), pos, Vector3.right, endTime);
            BattleInstance.Instance.constructionManager.AddConstruction(teleportPortal);
        }
    }
}
