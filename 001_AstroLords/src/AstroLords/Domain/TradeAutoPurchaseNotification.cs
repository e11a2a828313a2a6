/*
 * Turns the auto-purchase push into a list of purchase records, one AutoPurchaseNotificationData
 * for each entry in "purchases".
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain
{
    /// <summary>
    /// The push listing what the player's auto-purchase slots bought: {"purchases": [{...}, ...]},
    /// one AutoPurchaseNotificationData each.
    /// </summary>
    public class TradeAutoPurchaseNotification
    {
        public readonly List<AutoPurchaseNotificationData> notificationsList = new List<AutoPurchaseNotificationData>();

        public TradeAutoPurchaseNotification(CommandData data)
        {
            // A missing "purchases" key reads as an empty list. Entries that are not CommandData
            // objects are skipped without raising an error.
            foreach (object purchase in data.GetArray("purchases", new System.Collections.ArrayList()))
            {
                var purchaseData = purchase as CommandData;
                if (purchaseData != null)
                {
                    notificationsList.Add(new AutoPurchaseNotificationData(purchaseData));
                }
            }
        }
    }
}
