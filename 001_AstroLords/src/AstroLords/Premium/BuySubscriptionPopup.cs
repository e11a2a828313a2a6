using UnityEngine;

namespace AstroLords.Premium
{
    /// <summary>
    /// Proposes the premium subscription. Once the player has answered it, it is not proposed
    /// again unless a subscription runs out.
    /// </summary>
    public class BuySubscriptionPopup : MonoBehaviour
    {
        /// <summary>Whether the player has answered the proposition; kept in the player prefs.</summary>
        public static class BuySubscriptionQuest
        {
            private const string PrefsKey = "BuySubscriptionQuestFinished";

            public static bool IsFinished
            {
                get { return PlayerPrefs.GetInt(PrefsKey, 0) == 1; }
                set { PlayerPrefs.SetInt(PrefsKey, value ? 1 : 0); }
            }
        }

        public void OnBuyPressed()
        {
            BuySubscriptionQuest.IsFinished = true;
            PopUpController.Instance.closePopup();
            PremiumServicesView.ShowBuyServiceProposition(string.Empty, PremiumServicesConfig.PremiumSubscriptionServiceName);
        }

        public void OnClosePressed()
        {
            BuySubscriptionQuest.IsFinished = true;
            PopUpController.Instance.closePopup();
        }
    }
}
