/*
 * Drives the once-a-second timer of the global services (SingleTimer.OnceASecond: missions,
 * diplomacy, ...) while a player is logged in. InitServices places the updater at login and
 * DestroyServices removes it at logout, so no service ticks between sessions.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

public class GlobalClassesUpdater : MonoBehaviour
{
    public static void InitServices()
    {
        AppFacade.getMonoSingleton<GlobalClassesUpdater>();
    }

    public static void DestroyServices()
    {
        AppFacade.DestroyMonoSingleton<GlobalClassesUpdater>();
    }

    private void Update()
    {
        SingleTimer.Instance.DoUpdate();
    }
}
