/*
 * Handles the two buttons of the popup raised for a deuterium shortfall. Cancel only closes the
 * popup, while the add button closes it and sends the player to a purchase path chosen by
 * platform: mobile gets the in-app purchase popup, the editors open the payments frame, and any
 * other build opens a payment web page through OpenURL. Under ForEvvitra the page is chosen only
 * after an asynchronous login request returns in OnAuthTypesReceivedForSteam, which first turns
 * the response into an AuthType map with ParceAuthTypeReceive. ShowPopup does not open the popup
 * itself but goes through PlaythroughController with the NotEnoughDeuterium error code.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.AccountSettings;
using Astrolords.Datatypes;
using UnityEngine;

namespace Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts
{
    public class NotEnoughDauterium : MonoBehaviour
    {
        [SerializeField] private UIEventListener _addDeuteriumButton;
        [SerializeField] private UIEventListener _cancelButton;

        /// <summary>
        /// Handlers are attached in Start, so both serialized listeners must be assigned before the
        /// first frame; nothing here detaches them again.
        /// </summary>
        private void Start()
        {
            _cancelButton.onClick += ClosePopup;
            _addDeuteriumButton.onClick += OpenPaymentMethodSelectionPopup;
        }

        private void ClosePopup(GameObject go)
        {
            PopUpController.Instance.closePopup();
        }

        private void OpenPaymentMethodSelectionPopup(GameObject go)
        {
            // The current popup is closed before the platform branch, so every path below leaves
            // it closed.
            PopUpController.Instance.closePopup();
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/IAPPopup");
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                FrameController.Instance.OpenPaymentsFrame();
            }
            else
            {
                OpenURL();
            }
        }

        /// <summary>
        /// ForEvvitra is checked first and wins if both flags are set; it defers the choice to the
        /// server callback. Otherwise ForSteam formats PaymentSteamURL with the Steam auth token as
        /// argument {0} and opens it through SteamController, and any other build opens PaymentURL
        /// unchanged.
        /// </summary>
        private static void OpenURL() 
        {
            if (AppGlobalVariables.ForEvvitra)
            {
                AccountSettingsController.SendGetLoginRequestForSteam(OnAuthTypesReceivedForSteam);
            }
            else
            {
                var paymentUrl = string.Empty;
                if (AppGlobalVariables.ForSteam)
                {
                    var s = ConfigMaster.PaymentSteamURL;
                    paymentUrl = string.Format(s, AppGlobalVariables.AuthTokenSteam);
                    SteamController.Instance.OpenUrl(paymentUrl);
                    // Returning here keeps the plain PaymentURL from opening as well.
                    return;
                }
                paymentUrl = ConfigMaster.PaymentURL;
                URLTools.OpenURL(paymentUrl);
            }
        }

        /// <summary>
        /// The auth value stored under AppGlobalVariables.authType decides the page: a value
        /// containing stm_ gets PaymentSteamURL formatted with the lower-cased client language
        /// (e.g. "EN" becomes "en") and AuthTokenEvvitra, and any other value gets the plain
        /// PaymentURL.
        /// </summary>
        private static void OnAuthTypesReceivedForSteam(CommandData responseData, CommandData requestData)
        {
            var dictionary = ParceAuthTypeReceive(responseData);
            var authType = dictionary[AppGlobalVariables.authType];
            Debug.Log(authType);
            if (authType.Contains("stm_"))
            {
                var s = ConfigMaster.PaymentSteamURL;
                var paymentUrl = string.Format(s, AppGlobalVariables.ClientLanguage.ToLower(),
                    AppGlobalVariables.AuthTokenEvvitra);
                URLTools.OpenURL(paymentUrl);
            }
            else
            {
                URLTools.OpenURL(ConfigMaster.PaymentURL);
            }
        }

        /// <summary>
        /// Copies each known key present in the response into a map keyed by AuthType, skipping
        /// absent keys, so the result holds zero to ten entries. Each key is tested once and maps
        /// to its own AuthType, so Add never meets a duplicate; some names differ, e.g. IFA becomes
        /// AuthType.DEVICE and EVVITRA becomes AuthType.LAUNCHER.
        /// </summary>
        private static Dictionary<AuthType, string> ParceAuthTypeReceive(CommandData responseData) 
        {
            Dictionary<AuthType, string> dictionary = new Dictionary<AuthType, string>();
            if (responseData.ContainsKey("login"))
            {
                dictionary.Add(AuthType.LOGIN, responseData.GetString("login"));
            }
            if (responseData.ContainsKey("FACEBOOK"))
            {
                dictionary.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
            }
            if (responseData.ContainsKey("GOOGLE"))
            {
                dictionary.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
            }
            if (responseData.ContainsKey("APPLE"))
            {
                dictionary.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
            }
            if (responseData.ContainsKey("VK"))
            {
                dictionary.Add(AuthType.VK, responseData.GetString("VK"));
            }
            if (responseData.ContainsKey("TWITTER"))
            {
                dictionary.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
            }
            if (responseData.ContainsKey("IFA"))
            {
                dictionary.Add(AuthType.DEVICE, responseData.GetString("IFA"));
            }
            if (responseData.ContainsKey("EVVITRA"))
            {
                dictionary.Add(AuthType.LAUNCHER, responseData.GetString("EVVITRA"));
            }
            if (responseData.ContainsKey("IPLAYER"))
            {
                dictionary.Add(AuthType.IPLAYER, responseData.GetString("IPLAYER"));
            }
            if (responseData.ContainsKey("GAME_XP"))
            {
                dictionary.Add(AuthType.GAMEXP, responseData.GetString("GAME_XP"));
            }
            return dictionary;
        }

        /// <summary>
        /// Entry point for callers; whether an alert actually appears is left to
        /// PlaythroughController.
        /// </summary>
        public static void ShowPopup()
        {
            PlaythroughController.ShowPlayThroughAlertIfNeeded(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
        }
    }
}
