/*
 * Sends an analytics event when an upgrade of the main building to level 2 starts.
 */
using UnityEngine;

public class StatisticsTrackingController : MonoBehaviour
{
    public StatisticsTrackingController()
    {
    }

    public static void OnBuildingUpgradeStarted(int level, EntityType buildingType)
    {
        // The incremented value is the target level: an upgrade started from level 1 reports 2.
        level++;
        if (buildingType == EntityType.MainBuilding && level == 2)
        {
            Debug.Log("GoogleAnalytics.Instance.SendUpgradeMainBuidingToLevel " + level);
            GoogleAnalytics.Instance.SendUpgradeMainBuidingToLevel(level);
        }
    }
}
